// Stand-in for the suite's audiogram processing engine: a predicted RECD that shrinks as a young child's ear grows, not the real RECD model.
using System;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

namespace Galmeria.Phoenix.Stubs
{
    public class AudiogramProcessingEngine : IAudiogramProcessingEngineService
    {
        private static readonly double[] GrownUpRecd = { 4.0, 6.0, 9.0, 12.0, 15.0 };

        public Spectrum GetPredictedRECD(HipcConfiguration instrumentKey, int ageInMonths, GenderId gender, string rationaleName, RECDMeasurementSetup measurementSetup)
        {
            var growth = Math.Max(0, 60 - ageInMonths) / 10.0;
            var genderOffset = gender == GenderId.Female ? 0.5 : 0.0;
            return new Spectrum(GrownUpRecd.Select((recd, band) => recd + genderOffset + (growth * (band + 1))).ToArray());
        }
    }
}
