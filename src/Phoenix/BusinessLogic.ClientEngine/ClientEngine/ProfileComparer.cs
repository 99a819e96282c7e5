namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    internal class ProfileComparer
    {
        public bool AgeChange { get; private set; }

        public bool AdultToChildAgeChange { get; private set; }

        public bool GenderChange { get; private set; }

        public bool LanguageTonalityChanged { get; private set; }

        public bool LanguageIsoGroupChanged { get; private set; }

        public bool LanguageChangedToOrFromJapanese { get; private set; }

        public Sideable<bool> ExperienceChange { get; private set; }

        public int OriginalAgeInMonths { get; private set; }

        public GenderId OriginalGender { get; private set; }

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
