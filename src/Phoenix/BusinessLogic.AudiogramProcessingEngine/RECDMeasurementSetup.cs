/*
 * RECD measurement setups; the only value is also the default.
 */
namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine
{
    public enum RECDMeasurementSetup
    {
        ThirtyPlusCoupler
    }
}
