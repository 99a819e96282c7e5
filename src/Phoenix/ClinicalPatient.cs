/*
 * Patient record covering age in months, gender, language, rationale, per-side experience and
 * real-ear data, and personalization rules. LanguageCode starts as LanguageHelper's no-selection
 * placeholder, the other references start null, and Gender starts as Female.
 */
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;

namespace Galmeria.Phoenix
{
    public class ClinicalPatient
    {
        public int AgeInMonths { get; set; }

        public GenderId Gender { get; set; }

        public string LanguageCode { get; set; } = LanguageHelper.PlaceHolderCodeForNoSelection;

        public LanguageCategoryId LanguageCategory { get; set; }

        public string FittingRationaleId { get; set; }

        public Sideable<ClientExperience> Experience { get; set; }

        public PersonalizationRule[] PersonalizationRules { get; set; }

        public Sideable<RealEarData> RealEarData { get; set; }

        public bool PersonalizationProfileUpdated { get; set; }
    }
}
