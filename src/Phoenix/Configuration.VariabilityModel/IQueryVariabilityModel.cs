/*
 * Contract for looking up the variant chosen at a variation point, either once globally or as a
 * list for one instrument.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.Configuration.VariabilityModel
{
    public interface IQueryVariabilityModel
    {
        string GetVariant(string variationPoint);

        IEnumerable<string> GetVariants(HipcConfiguration instrumentKey, string variationPoint);
    }
}
