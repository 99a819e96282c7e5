/*
 * Contract for predicting an RECD spectrum from the instrument, age in months, gender, rationale
 * and measurement setup.
 */
namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine
{
    public interface IAudiogramProcessingEngineService
    {
        Spectrum GetPredictedRECD(HipcConfiguration instrumentKey, int ageInMonths, GenderId gender, string rationaleName, RECDMeasurementSetup measurementSetup);
    }
}
