/*
 * Compares a previous and a new personal profile once, in the constructor, and exposes the
 * differences as flags that GetReprescriptionCasesForProfileUpdate turns into represcription
 * cases. The language flags need the component configuration and are computed only when the
 * language code differs; otherwise they stay false. Those lookups can throw for unknown codes.
 */
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    internal class ProfileComparer
    {
        public ProfileComparer(BasicPersonalProfile previousProfile, BasicPersonalProfile newProfile, IQueryComponentConfiguration componentConfiguration)
        {
            this.OriginalAgeInMonths = previousProfile.AgeInMonths;
            this.OriginalGender = previousProfile.Gender;
            this.WasChild = Helper.IsChild(previousProfile.AgeInMonths);
            this.AgeChange = previousProfile.AgeInMonths != newProfile.AgeInMonths;
            // True only when the age crosses the 216-month threshold downward, for example from
            // 240 months to 200.
            this.AdultToChildAgeChange = Helper.IsAdult(previousProfile.AgeInMonths) && Helper.IsChild(newProfile.AgeInMonths);
            this.GenderChange = previousProfile.Gender != newProfile.Gender;

            var languageChange = previousProfile.LanguageCode != newProfile.LanguageCode;
            if (languageChange)
            {
                this.LanguageTonalityChanged = LanguageHelper.GetTonality(componentConfiguration, previousProfile.LanguageCode) != LanguageHelper.GetTonality(componentConfiguration, newProfile.LanguageCode);
                this.LanguageIsoGroupChanged = LanguageHelper.GetIsoGroupForLanguage(componentConfiguration, previousProfile.LanguageCode) != LanguageHelper.GetIsoGroupForLanguage(componentConfiguration, newProfile.LanguageCode);
                this.LanguageChangedToOrFromJapanese = LanguageHelper.IsJapanese(previousProfile.LanguageCode) != LanguageHelper.IsJapanese(newProfile.LanguageCode);
            }

            // ExperienceChange stays null unless both profiles have experience data, and while it
            // is null ExperienceChangedAnySide is false.
            if (previousProfile.Experience != null && newProfile.Experience != null)
            {
                this.ExperienceChange = new Sideable<bool>
                {
                    Left = previousProfile.Experience.Left != newProfile.Experience.Left,
                    Right = previousProfile.Experience.Right != newProfile.Experience.Right
                };
            }

            // Leaves out the three settable rationale and personalization flags, which the
            // constructor never sets. An experience value appearing or disappearing counts as a
            // difference.
            this.ProfilesAreEqual = !this.AgeChange && !this.GenderChange && !languageChange
                && previousProfile.FittingRationale == newProfile.FittingRationale
                && (previousProfile.Experience == null) == (newProfile.Experience == null)
                && !this.ExperienceChangedAnySide;
        }

        public bool AgeChange { get; private set; }

        public bool AdultToChildAgeChange { get; private set; }

        public bool GenderChange { get; private set; }

        public bool LanguageTonalityChanged { get; private set; }

        public bool LanguageIsoGroupChanged { get; private set; }

        public bool LanguageChangedToOrFromJapanese { get; private set; }

        public Sideable<bool> ExperienceChange { get; private set; }

        public int OriginalAgeInMonths { get; private set; }

        public GenderId OriginalGender { get; private set; }

        /// <summary>
        /// Not set by the constructor; this and the next two flags stay false unless assigned
        /// before GetReprescriptionCasesForProfileUpdate reads the comparer.
        /// </summary>
        public bool PatientRationaleChanged { get; set; }

        public bool P1RationaleChanged { get; set; }

        public bool PersonalizationRuleChanged { get; set; }

        public bool ExperienceChangedAnySide
        {
            get
            {
                if (ExperienceChange == null)
                {
                    return false;
                }

                return ExperienceChange.Left || ExperienceChange.Right;
            }
        }

        public bool WasChild { get; private set; }

        public bool ProfilesAreEqual { get; private set; }
    }
}
