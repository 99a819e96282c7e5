/*
 * Lists the reasons a represcription can be reported. Reordering the members changes their integer
 * values; UnaidedLoudnessPreference is zero and the default.
 */
namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    public enum ReprescriptionCause
    {
        UnaidedLoudnessPreference,
        PediatricDefaults,
        ChildAgeIncreased,
        DefaultRealEarDataSet,
        DefaultsForPatient,
        LanguageComponent,
        VacPlusLanguageChanged,
        SelectRationaleChanged,
        PersonalizationRuleChanged,
        PersonalizationRulesChanged,
        RationaleChanged,
        RealEarDataAdded
    }
}
