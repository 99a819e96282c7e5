/*
 * Contract for removing the REAG correction from one side of a session.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public interface IAutoFitEngine
    {
        void RemoveReagCorrection(SessionData sessionData, StrictSide side);
    }
}
