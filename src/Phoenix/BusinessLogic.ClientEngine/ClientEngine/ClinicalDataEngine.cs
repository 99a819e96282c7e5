/*
 * Reads and writes the patient's basic personal profile (age, gender, language, fitting rationale,
 * experience) held on the session's ClinicalPatient, and works out which represcriptions a profile
 * change triggers. SetBasicPersonalProfile is the main path: it checks input, optionally builds a
 * ProfileComparer in pediatric mode, snapshots the personalization rules, updates rationales,
 * marks the profile as changed, copies the profile onto the patient, then recomputes rules and
 * acoustics and asks ClientUpdateReprescribeHelper for represcription cases. The private
 * UpdateRationale is shared by that path and by the public UpdateRationale(sessionData,
 * previousAge), and writes rationale names into instrument programs according to the
 * FSVM.FittingRationaleAssignment variant. Comparisons read the old values straight from
 * ClinicalPatient, so rationale updates and change marking have to run before the patient is
 * overwritten.
 */
namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Composition;
    using Configuration.ComponentConfiguration;
    using ApplicationService.LoggingService;
    using BusinessLogic.AudiogramProcessingEngine;
    using BusinessLogic.PrescriptionEngine;
    using PediatricFittingModeEngine = BusinessLogic.PediatricFittingModeEngine;
    using QuestionnairesEngine = BusinessLogic.QuestionnairesEngine;
    using Configuration.VariabilityModel;

    [Export(typeof(IClinicalDataEngine), IsSingleton = true)]
    public partial class ClinicalDataEngine : IClinicalDataEngine, ILoggable
    {
        /// <summary>
        /// The Lazy dependencies are only resolved on their first .Value access, so an engine a
        /// call path never touches is never created; autoFitEngine and variabilityModel are used
        /// directly.
        /// </summary>
        private readonly Lazy<QuestionnairesEngine.IQuestionnairesEngine> questionnairesEngine;
        private readonly Lazy<IQueryComponentConfiguration> componentConfiguration;
        private readonly Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine;
        private readonly AutoFitEngine.IAutoFitEngine autoFitEngine;
        private readonly Lazy<IPrescriptionEngine> prescriptionEngine;
        private readonly Lazy<PediatricFittingModeEngine.IPediatricFittingModeEngine> pediatricFittingModeEngine;
        private readonly IQueryVariabilityModel variabilityModel;

        /// <inheritdoc />
        ILogging ILoggable.Logging { get; set; }

        /// <summary>
        /// Logging is optional and may stay null; calls that log go through this.Log().
        /// </summary>
        [ImportingConstructor]
        public ClinicalDataEngine(
            Lazy<QuestionnairesEngine.IQuestionnairesEngine> questionnairesEngine,
            Lazy<IQueryComponentConfiguration> componentConfiguration,
            Lazy<IAudiogramProcessingEngineService> audiogramProcessingEngine,
            AutoFitEngine.IAutoFitEngine autoFitEngine,
            Lazy<IPrescriptionEngine> prescriptionEngine,
            Lazy<PediatricFittingModeEngine.IPediatricFittingModeEngine> pediatricFittingModeEngine,
            IQueryVariabilityModel variabilityModel,
            [Instance(IsOptional = true)] ILogging logging = null
        )
        {
            this.questionnairesEngine = questionnairesEngine;
            this.componentConfiguration = componentConfiguration;
            this.audiogramProcessingEngine = audiogramProcessingEngine;
            this.autoFitEngine = autoFitEngine;
            this.prescriptionEngine = prescriptionEngine;
            this.pediatricFittingModeEngine = pediatricFittingModeEngine;
            this.variabilityModel = variabilityModel;
            ((ILoggable)this).Logging = logging;
        }

        /// <summary>
        /// Returns null and logs an error for a null session. This is not a pure read: under
        /// RationalePerHI it can write a rationale onto the patient first.
        /// </summary>
        public BasicPersonalProfile GetBasicPersonalProfile(SessionData sessionData)
        {
            if (sessionData == null)
            {
                this.Log().Error("GetBasicPersonalProfile: invalid session. Call ignored");
                return null;
            }
            ClinicalPatient clinicalPatient = sessionData.ClientData.ClinicalPatient;

            // Fills a missing patient rationale: the first selected side's P1 rationale if any
            // strict side is selected, otherwise the HCP child or adult default chosen by IsChild
            // on the patient's current age.
            if (this.variabilityModel.GetVariant("FSVM.FittingRationaleAssignment") == "FSVM.FittingRationaleAssignment.RationalePerHI"
                && string.IsNullOrWhiteSpace(clinicalPatient.FittingRationaleId))
            {
                clinicalPatient.FittingRationaleId = sessionData.InstrumentSelection?.StrictSides().Any() == true
                    ? sessionData.InstrumentSelection.StrictSides().Select(s => sessionData.InstrumentSelection.Value(s).Programs[ProgramId.P1].RationaleName).FirstOrDefault()
                    : (this.IsChild(clinicalPatient) ? sessionData.HcpPreferences.ChildDefaultRationale : sessionData.HcpPreferences.AdultDefaultRationale);
            }

            return this.GetBasicPersonalProfile(clinicalPatient);
        }

        /// <summary>
        /// Copies patient fields into a new profile, or logs a warning and returns null for a null
        /// patient; the public overloads and the age-change helpers all build their profiles here.
        /// </summary>
        private BasicPersonalProfile GetBasicPersonalProfile(ClinicalPatient clinicalPatient)
        {
            if (clinicalPatient == null)
            {
                this.Log().Warn("GetBasicPersonalProfile: invalid ClinicalPatient. Call ignored");
                return null;
            }

            var personalProfile = new BasicPersonalProfile
            {
                AgeInMonths = clinicalPatient.AgeInMonths,
                Gender = clinicalPatient.Gender,
                LanguageCategory = clinicalPatient.LanguageCategory,
                LanguageCode = clinicalPatient.LanguageCode,
                FittingRationale = clinicalPatient.FittingRationaleId,
                Experience = clinicalPatient.Experience
            };
            
            if (personalProfile.Experience == null)
            {
                // A null Experience is replaced by one holding the type's default value on both
                // sides, so callers get a Sideable object instead of null.
                var experience = default(ClientExperience);

                personalProfile.Experience = new Sideable<ClientExperience>()
                {
                    Left = experience,
                    Right = experience
                };
            }

            return personalProfile;
        }

        /// <summary>
        /// Null inputs give an empty array rather than null, so callers can enumerate the result
        /// without a check.
        /// </summary>
        public ReprescriptionCase[] SetBasicPersonalProfile(SessionData sessionData, BasicPersonalProfile personalProfile)
        {
            if (sessionData == null)
            {
                this.Log().Error("SetBasicPersonalProfile: invalid session. Call ignored");
                return new ReprescriptionCase[0];
            }

            if (personalProfile == null)
            {
                this.Log().Error("SetBasicPersonalProfile: null BasicPersonalProfile passed to {0}. call ignored", sessionData.SessionId);
                return new ReprescriptionCase[0];
            }
            
            ClinicalPatient clinicalPatient = sessionData.ClientData.ClinicalPatient;

            // Creating the state here lets the FittingMode reads below, and in the helpers, assume
            // it exists.
            if (sessionData.FittingControlState == null)
            {
                sessionData.FittingControlState = new FittingControlState();
            }

            // The language category sent by the caller is ignored and recomputed from the language
            // code through the component configuration.
            personalProfile.LanguageCategory = LanguageHelper.GetTonality(this.componentConfiguration.Value, personalProfile.LanguageCode);
            ProfileComparer comparer = null;
            // A comparer exists only in pediatric fitting mode. Outside it stays null, so
            // UpdateRationale falls back to its own age test and rule changes trigger an immediate
            // acoustic prescription further down.
            if (sessionData.FittingControlState.FittingMode == FittingMode.PediatricFitting)
            {
                comparer = this.CompareProfiles(sessionData, personalProfile);
            }

            // Snapshot of the current rules, built through each rule's Copy(), so they can be
            // compared with the recomputed set further down; it stays null when the patient has no
            // rules.
            PersonalizationRule[] personalizationRules = null;
            if (sessionData.ClientData.ClinicalPatient.PersonalizationRules != null)
            {
                var copiedRules = new List<PersonalizationRule>(sessionData.ClientData.ClinicalPatient.PersonalizationRules.Length);
                foreach (var personalizationRule in sessionData.ClientData.ClinicalPatient.PersonalizationRules)
                {
                    copiedRules.Add(personalizationRule.Copy());
                }

                personalizationRules = copiedRules.ToArray();
            }

            //first update rationale
            this.UpdateRationale(personalProfile, sessionData, comparer);

            // Must run before the patient fields are overwritten below: CompareProfiles reads the
            // old values from ClinicalPatient, and afterwards they would always match the new
            // profile.
            this.MarkIfProfileUpdated(sessionData, personalProfile);

            // Kept before the overwrite because the pediatric RECD check at the end compares
            // against the age the patient had before this call.
            var originalAge = clinicalPatient.AgeInMonths;

            //update the sessionData languageCode and languageCategory
            clinicalPatient.LanguageCode = personalProfile.LanguageCode;
            clinicalPatient.LanguageCategory = personalProfile.LanguageCategory;
            // Taken from the profile after UpdateRationale, which may have replaced the caller's
            // rationale with a child default or fallback.
            clinicalPatient.FittingRationaleId = personalProfile.FittingRationale;

            //change the age
            clinicalPatient.AgeInMonths = personalProfile.AgeInMonths;

            //and gender
            clinicalPatient.Gender = personalProfile.Gender;
            // Every patient field is set before TryToEnterPediatricFittingMode and
            // GetPersonalizationRules, so both see the new age, gender, language and experience.
            clinicalPatient.Experience = personalProfile.Experience;

            //update the personalization rules
            this.pediatricFittingModeEngine.Value.TryToEnterPediatricFittingMode(sessionData);

            // Rules are recomputed from the updated client data and instruments, then compared
            // with the snapshot using the first P1 rationale name found.
            var newPersonalizationRules = this.questionnairesEngine.Value.GetPersonalizationRules(sessionData.ClientData, sessionData.InstrumentSelection);
            var rationaleNames = Helper.GetP1RationaleNames(sessionData);

            if (!Helper.ArePersonalizationRulesEqual(personalizationRules, newPersonalizationRules, rationaleNames.AsEnumerable().FirstOrDefault()))
            {
                // In pediatric mode the change is only flagged on the comparer for the
                // represcription helper; otherwise acoustics are prescribed again right away.
                sessionData.ClientData.ClinicalPatient.PersonalizationRules = newPersonalizationRules;

                if (comparer != null)
                {
                    comparer.PersonalizationRuleChanged = true;
                }
                else
                {
                    var instrumentSelection = sessionData.InstrumentSelection;

                    if (instrumentSelection != null)
                    {
                        // PrescribeAcoustics returns per-side results; each selected side gets its
                        // acoustic options and verified flag from the matching side of that
                        // result.
                        var acousticConfigs = this.prescriptionEngine.Value.PrescribeAcoustics(sessionData.ClientData, instrumentSelection, sessionData.HcpPreferences);

                        foreach (var side in instrumentSelection.StrictSides())
                        {
                            instrumentSelection.Value(side).InstrumentKey.SetAcousticOptions(acousticConfigs.Value(side).AcousticOptions);
                            instrumentSelection.Value(side).AcousticsVerified = acousticConfigs.Value(side).AcousticsVerified;
                        }
                    }
                }
            }

            // The cases depend on the comparer, which is null outside pediatric mode, together
            // with the updated session state.
            var represcriptionCases = ClientUpdateReprescribeHelper.GetReprescriptionCasesForProfileUpdate
            (
                this.audiogramProcessingEngine.Value,
                sessionData,
                comparer
            );

            // Reag corrections on both sides are removed whenever a returned case says the rules
            // or the rationale changed.
            if (represcriptionCases.Any(rc => rc.Cause == ReprescriptionCause.PersonalizationRulesChanged || rc.Cause == ReprescriptionCause.RationaleChanged))
            {
                //regardless of fitting state, always clear the Reag settings:
                this.autoFitEngine.RemoveReagCorrection(sessionData, StrictSide.Left);
                this.autoFitEngine.RemoveReagCorrection(sessionData, StrictSide.Right);
            }

            if (represcriptionCases.Any(rc => rc.Cause == ReprescriptionCause.PersonalizationRulesChanged || rc.Cause == ReprescriptionCause.RealEarDataAdded))
            {
                // Local prescribe on new Age or REDRec changes the Prescribed Gain
                sessionData.OfficeSession.IsNewPredictedRecd = true;
            }

            // Only in pediatric mode is the measured RECD re-checked against the age from before
            // this call.
            if (sessionData.FittingControlState.FittingMode == FittingMode.PediatricFitting)
            {
                this.CheckIfMeasurementRecdShallBeReevaluated(sessionData, originalAge);
            }

            return represcriptionCases;
        }

        /// <summary>
        /// Clears IsSaved when the profile differs in any compared field, but with no instrument
        /// selected, a difference only in fitting rationale does not set
        /// PersonalizationProfileUpdated. Example: no instruments, stored rationale A, new
        /// rationale B, all else equal; the first comparison differs, the second puts B in the old
        /// profile, finds it equal and returns.
        /// </summary>
        private void MarkIfProfileUpdated(SessionData sessionData, BasicPersonalProfile personalProfile)
        {
            if (sessionData is null || personalProfile is null) { return; }

            if (this.CompareProfiles(sessionData, personalProfile).ProfilesAreEqual)
            {
                return;
            }

            sessionData.IsSaved = false;

            if (sessionData.InstrumentSelection is null || !sessionData.InstrumentSelection.StrictSides().Any())
            {
                if (this.CompareProfiles(sessionData, personalProfile, false).ProfilesAreEqual)
                {
                    return;
                }
            }

            sessionData.ClientData.ClinicalPatient.PersonalizationProfileUpdated = true;
        }

        /// <summary>
        /// The IsChild overloads all end in Helper.IsChild on an age in months; a null ClientData
        /// or ClinicalPatient gives false.
        /// </summary>
        public bool IsChild(int ageInMonths)
        {
            return Helper.IsChild(ageInMonths);
        }

        public bool IsChild(ClientData clientData)
        {
            return this.IsChild(clientData?.ClinicalPatient);
        }

        public bool IsChild(ClinicalPatient clinicalPatient)
        {
            return clinicalPatient != null && this.IsChild(clinicalPatient.AgeInMonths);
        }

        /// <summary>
        /// Both profiles are built from the current patient, then the previous one gets the old age
        /// and gender, so the comparer sees only age and gender differences plus any rationale flag
        /// set below.
        /// </summary>
        public ReprescriptionCase[] GetReprescriptionCasesForAgeAndGenderChange(SessionData sessionData, int previousAge, GenderId previousGender, bool rationaleChanged)
        {
            BasicPersonalProfile previousPersonalProfile = GetBasicPersonalProfile(sessionData.ClientData.ClinicalPatient);

            previousPersonalProfile.AgeInMonths = previousAge;
            previousPersonalProfile.Gender = previousGender;
            
            BasicPersonalProfile newPersonalProfile = GetBasicPersonalProfile(sessionData.ClientData.ClinicalPatient);
            var comparer = new ProfileComparer(previousPersonalProfile, newPersonalProfile, componentConfiguration.Value);

            if (rationaleChanged)
            {
                // Only the two known variants set a flag; any other variant leaves both rationale
                // flags unset.
                switch (variabilityModel.GetVariant("FSVM.FittingRationaleAssignment"))
                {
                    case "FSVM.FittingRationaleAssignment.RationalePerProgram":
                        comparer.P1RationaleChanged = true;
                        break;
                    case "FSVM.FittingRationaleAssignment.RationalePerHI":
                        comparer.PatientRationaleChanged = true;
                        break;
                }
            }
           
            return ClientUpdateReprescribeHelper.GetReprescriptionCasesForProfileUpdate
            (
                audiogramProcessingEngine.Value,
                sessionData,
                comparer
            );

        }

        public void CheckIfMeasurementRecdShallBeReevaluated(SessionData sessionData, int originalAge)
        {
            Helper.CheckIfMeasurementRecdShallBeReevaluated(sessionData, originalAge);
        }

        /// <summary>
        /// The old profile differs from the new one only in age, so the comparer can detect an
        /// adult-to-child change; the rationale UpdateRationale chose is then written back to the
        /// patient.
        /// </summary>
        public bool UpdateRationale(SessionData sessionData, int previousAge)
        {
            BasicPersonalProfile oldPersonalProfile = GetBasicPersonalProfile(sessionData.ClientData.ClinicalPatient);

            oldPersonalProfile.AgeInMonths = previousAge;
            BasicPersonalProfile newPersonalProfile = GetBasicPersonalProfile(sessionData.ClientData.ClinicalPatient);
            var comparer = new ProfileComparer(oldPersonalProfile, newPersonalProfile, componentConfiguration.Value);

            var rationaleChanged = this.UpdateRationale(newPersonalProfile, sessionData, comparer);

            sessionData.ClientData.ClinicalPatient.FittingRationaleId = newPersonalProfile.FittingRationale;

            return rationaleChanged;
        }

        /// <summary>
        /// With compareFittingRationale false, the old profile takes the new rationale, so a
        /// rationale difference cannot make the profiles unequal.
        /// </summary>
        private ProfileComparer CompareProfiles(SessionData currentSessionData, BasicPersonalProfile newPersonalProfile, bool compareFittingRationale = true)
        {
            //create old Personalization profile
            var oldPersonalProfile = new BasicPersonalProfile
            {
                AgeInMonths = currentSessionData.ClientData.ClinicalPatient.AgeInMonths,
                Gender = currentSessionData.ClientData.ClinicalPatient.Gender,
                Experience = currentSessionData.ClientData.ClinicalPatient.Experience,
                LanguageCode = currentSessionData.ClientData.ClinicalPatient.LanguageCode,
                LanguageCategory = currentSessionData.ClientData.ClinicalPatient.LanguageCategory,
                FittingRationale = compareFittingRationale ? currentSessionData.ClientData.ClinicalPatient.FittingRationaleId : newPersonalProfile.FittingRationale,
            };

            return new ProfileComparer(oldPersonalProfile, newPersonalProfile, componentConfiguration.Value);
        }

        /// <summary>
        /// Exact match against the two DSL50 rationale names; any other string, or null, gives
        /// false.
        /// </summary>
        internal static bool IsDSL50Rationale(string rationaleName)
        {
            return rationaleName == "FVM.FittingRationale.DSL50aAdult" || rationaleName == "FVM.FittingRationale.DSL50aPaed";
        }

        /// <summary>
        /// Some rationales are adult-only, so need to double check those aren't selected for a child. This is particularly timley when going from persistent session Client Update where
        /// for a child rationale assignment is per HI, but one of them is an adult-only rationale
        /// </summary>
        private bool IsRationaleAvailable(string rationaleName, HipcConfiguration instrumentId)
        {
            // Rationales are checked against the instrument's list only when the availability
            // variant contains "ByModelAndFS"; with any other variant every name counts as
            // available.
            if (this.variabilityModel.GetVariant("FSVM.FittingRationaleAvailability").Contains("ByModelAndFS"))
            {
                var rationalesPerHI = this.variabilityModel.GetVariants(instrumentId, "FVM.FittingRationale");
                if (!rationalesPerHI.Contains(rationaleName)) return false;
            }
            return true;
        }

        /// <summary>
        /// A child gets the first DSL50 rationale the instrument offers, or null if none; an adult
        /// gets the first rationale listed. A null result leaves the current rationale unchanged in
        /// UpdateRationale.
        /// </summary>
        private string GetFallbackRationale(ClientData clientData, HipcConfiguration instrumentId)
        {
            var rationalesPerHI = this.variabilityModel.GetVariants(instrumentId, "FVM.FittingRationale");
            return this.IsChild(clientData) ? rationalesPerHI.FirstOrDefault(IsDSL50Rationale) : rationalesPerHI.FirstOrDefault();
        }

        /// <summary>
        /// Returns true if any rationale changed. The first branch works per selected side; the
        /// else-if branch handles a session with no selected instruments and only changes the
        /// profile.
        /// </summary>
        private bool UpdateRationale(BasicPersonalProfile personalProfile, SessionData sessionData, ProfileComparer comparer)
        {
            bool rationaleChanged = false;
            if (sessionData.InstrumentSelection != null && sessionData.InstrumentSelection.StrictSides().Any())
            {
                // Order of choice for each side: HCP child default on an adult-to-child age
                // change, else the profile's rationale under RationalePerHI, else the current P1
                // rationale; the availability check can then replace the pick with the fallback.
                foreach (var side in sessionData.InstrumentSelection.StrictSides())
                {
                    //get current fitting rationale and new personalization profile
                    var currentRationale = sessionData.InstrumentSelection.Value(side).Programs[ProgramId.P1].RationaleName;

                    var newRationale = currentRationale;
                    // if the age is changing from adult to child (examining the disable switches for more choice subsequently unnecessary)
                    if (comparer != null && comparer.AdultToChildAgeChange)
                    {
                        newRationale = sessionData.HcpPreferences?.ChildDefaultRationale;
                    }
                    // if rationale is updated by clinical staff
                    else if (!string.IsNullOrEmpty(personalProfile.FittingRationale) && this.variabilityModel.GetVariant("FSVM.FittingRationaleAssignment") == "FSVM.FittingRationaleAssignment.RationalePerHI")
                    {
                        newRationale = personalProfile.FittingRationale;
                    }

                    // needs to be a variant where adult rationales are restricted to prevent setting an adult rationale for a child. If it's not, fall back to the default.
                    if (!this.IsRationaleAvailable(newRationale, sessionData.InstrumentSelection.Value(side).InstrumentKey))
                    {
                        newRationale = GetFallbackRationale(sessionData.ClientData, sessionData.InstrumentSelection.Value(side).InstrumentKey);
                    }

                    // A null pick means no change. currentRationale is dereferenced here, so each
                    // selected side needs a P1 rationale.
                    if (newRationale != null && !currentRationale.Equals(newRationale))
                    {
                        rationaleChanged = true;

                        var fittingRationaleAssignment = this.variabilityModel.GetVariant("FSVM.FittingRationaleAssignment");
                        switch (fittingRationaleAssignment)
                        {
                            // Per-program assignment changes only P1 on this side; the other
                            // programs keep their rationales.
                            case "FSVM.FittingRationaleAssignment.RationalePerProgram":
                                // set rationale and update startingPoints
                                sessionData.InstrumentSelection.Value(side).Programs[ProgramId.P1].RationaleName = newRationale;

                                if (comparer != null)
                                {
                                    comparer.P1RationaleChanged = true;
                                }
                                break;
                            // Per-HI assignment sets every program on the side and also the
                            // profile, so callers can copy it onto the patient.
                            case "FSVM.FittingRationaleAssignment.RationalePerHI":
                                sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups.ForEach(p =>
                                {
                                    p.RationaleName = newRationale;
                                });
                                personalProfile.FittingRationale = newRationale;
                                if (comparer != null)
                                {
                                    comparer.PatientRationaleChanged = true;
                                }
                                break;
                            // Reached only when a rationale actually changes, so an unknown
                            // variant goes unnoticed as long as nothing changes.
                            default:
                                throw new ArgumentException(FormattableString.Invariant($"Invalid FSVM.FittingRationaleAssignment: {fittingRationaleAssignment}"));
                        }
                    }
                }
            }
            // while the program is unassigned
            else if (this.variabilityModel.GetVariant("FSVM.FittingRationaleAssignment") == "FSVM.FittingRationaleAssignment.RationalePerHI" &&
                ((comparer != null) ? (comparer.AdultToChildAgeChange) : (Helper.IsAdult(sessionData.ClientData.ClinicalPatient.AgeInMonths) && this.IsChild(personalProfile.AgeInMonths))) && // age change direction
                sessionData.HcpPreferences?.ChildDefaultRationale is string childDefaultRationale && childDefaultRationale != personalProfile.FittingRationale)
            {
                // Example: no instruments, RationalePerHI, stored age counts as adult, new age
                // counts as child, and the child default X differs from the profile rationale; the
                // profile rationale becomes X and true is returned.
                rationaleChanged = true;
                personalProfile.FittingRationale = childDefaultRationale;
            }

            // Any change gives both sides new fitting ids, even if only one side's rationale
            // changed; nothing happens when there are no fitting ids.
            if (rationaleChanged && sessionData.FittingControlState?.FittingId != null)
            {
                sessionData.FittingControlState.FittingId.Left = Guid.NewGuid();
                sessionData.FittingControlState.FittingId.Right = Guid.NewGuid();
            }

            return rationaleChanged;
        }
    }
}
