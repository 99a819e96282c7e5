/*
 * Contract for trying to switch a session into pediatric fitting mode.
 */
namespace Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine
{
    public interface IPediatricFittingModeEngine
    {
        void TryToEnterPediatricFittingMode(SessionData sessionData);
    }
}
