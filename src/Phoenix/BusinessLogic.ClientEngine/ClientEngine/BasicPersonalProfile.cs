/*
 * Profile fields exchanged through IClinicalDataEngine's get and set methods; they match
 * ClinicalPatient's fields except that the rationale is named FittingRationale rather than
 * FittingRationaleId.
 */
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    public class BasicPersonalProfile
    {
        public int AgeInMonths { get; set; }

        public GenderId Gender { get; set; }

        public LanguageCategoryId LanguageCategory { get; set; }

        public string LanguageCode { get; set; }

        public string FittingRationale { get; set; }

        public Sideable<ClientExperience> Experience { get; set; }
    }
}
