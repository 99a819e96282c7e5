// Stand-in for the suite's variability model: answers from the variants and the rationales per instrument that it is given.
using System.Collections.Generic;
using Galmeria.Phoenix.Configuration.VariabilityModel;

namespace Galmeria.Phoenix.Stubs
{
    public class VariabilityModel : IQueryVariabilityModel
    {
        private readonly IDictionary<string, string> selectedVariants;

        private readonly IDictionary<HipcConfiguration, string[]> rationalesPerInstrument;

        public VariabilityModel(IDictionary<string, string> selectedVariants, IDictionary<HipcConfiguration, string[]> rationalesPerInstrument)
        {
            this.selectedVariants = selectedVariants;
            this.rationalesPerInstrument = rationalesPerInstrument;
        }

        public string GetVariant(string variationPoint)
        {
            return this.selectedVariants[variationPoint];
        }

        public IEnumerable<string> GetVariants(HipcConfiguration instrumentKey, string variationPoint)
        {
            return this.rationalesPerInstrument[instrumentKey];
        }
    }
}
