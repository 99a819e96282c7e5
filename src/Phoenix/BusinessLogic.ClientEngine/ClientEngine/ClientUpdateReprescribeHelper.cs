/*
 * Turns a ProfileComparer's change flags into a list of ReprescriptionCase records, each pairing a
 * ReprescriptionCause with a per-side set of program slots. GetReprescriptionCasesForProfileUpdate
 * checks the flags in a fixed order and appends at most one case per check. It uses the session's
 * instrument selection to decide which sides are affected and, for language and gender changes,
 * which programs. Age changes go through ReprescribeIfPredictedRecdChanged, which asks the
 * audiogram processing engine for predicted RECD spectra at the old and new age and gender and
 * ignores small average differences for some rationales. Rationale names are matched by exact,
 * case-sensitive string equality.
 */
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    using ProgramSlotDictionary = Sideable<ProgramSlot[]>;

    internal static class ClientUpdateReprescribeHelper
    {
        /// <summary>
        /// Returns an empty array when comparer is null. Otherwise the cases appear in the order of
        /// the checks below, so one update can yield several cases with the same cause. For
        /// example, a gender change alone can add up to three DefaultsForPatient cases, one for
        /// each of the three rationale names looked up further down.
        /// </summary>
        public static ReprescriptionCase[] GetReprescriptionCasesForProfileUpdate(
            IAudiogramProcessingEngineService audiogramProcessingEngine,
            SessionData sessionData,
            ProfileComparer comparer)
        {
            var represcriptionCases = new List<ReprescriptionCase>();

            if (comparer != null)
            {
                // With no instrument selection the array is empty, so the cases built below with
                // new dictionaries carry no side entries.
                var strictSides = sessionData.InstrumentSelection?.StrictSides().ToArray() ?? new StrictSide[0];

                if (comparer.ExperienceChangedAnySide)
                {
                    var represcriptionCase = new ReprescriptionCase
                    {
                        Cause = ReprescriptionCause.UnaidedLoudnessPreference, Programs = new ProgramSlotDictionary(),
                    };

                    // The case is added before its sides are filled, so it is returned even if no
                    // strict side has a changed experience value; only sides whose
                    // ExperienceChange is true get an empty slot array.
                    represcriptionCases.Add(represcriptionCase);

                    foreach (var side in strictSides)
                    {
                        if (comparer.ExperienceChange.Value(side))
                        {
                            represcriptionCase.Programs.Assign(side, new ProgramSlot[0]);
                        }
                    }
                }

                // Only an adult-to-child crossing triggers this case, and every strict side gets
                // an empty slot array.
                if (comparer.AdultToChildAgeChange)
                {
                    var represcriptionCase = new ReprescriptionCase
                    {
                        Cause = ReprescriptionCause.PediatricDefaults, Programs = new ProgramSlotDictionary(),
                    };

                    represcriptionCases.Add(represcriptionCase);

                    foreach (var side in strictSides)
                    {
                        represcriptionCase.Programs.Assign(side, new ProgramSlot[0]);
                    }
                }

                // ClientData and ClinicalPatient must be non-null here; without real-ear data no
                // age-based RECD check is made.
                if (comparer.AgeChange && sessionData.ClientData.ClinicalPatient.RealEarData != null)
                {
                    ReprescribeIfPredictedRecdChanged(
                        audiogramProcessingEngine,
                        sessionData,
                        comparer.WasChild,
                        comparer.OriginalAgeInMonths,
                        comparer.OriginalGender,
                        represcriptionCases);
                }

                if (comparer.LanguageTonalityChanged || comparer.GenderChange)
                {
                    // Null means no side has a program using this rationale, and then no case is
                    // added.
                    var programs = GetAllProgramsWithRationale(sessionData, "FVM.FittingRationale.NALNL2");

                    if (programs != null)
                    {
                        // When gender and language both changed, the gender change decides the
                        // cause, giving DefaultsForPatient.
                        var cause = comparer.GenderChange ? ReprescriptionCause.DefaultsForPatient : ReprescriptionCause.LanguageComponent;
                        var represcriptionCase = new ReprescriptionCase { Cause = cause, Programs = programs };
                        represcriptionCases.Add(represcriptionCase);
                    }
                }

                if (comparer.LanguageIsoGroupChanged || comparer.GenderChange)
                {
                    var programs = GetAllProgramsWithRationale(sessionData, "FVM.FittingRationale.BernafitNL");

                    if (programs != null)
                    {
                        var cause = comparer.GenderChange ? ReprescriptionCause.DefaultsForPatient : ReprescriptionCause.LanguageComponent;
                        var represcriptionCase = new ReprescriptionCase { Cause = cause, Programs = programs };
                        represcriptionCases.Add(represcriptionCase);
                    }

                    // Programs using the BernafitComfort rationale get their own separate case
                    // under the same flags.
                    programs = GetAllProgramsWithRationale(sessionData, "FVM.FittingRationale.BernafitComfort");

                    if (programs != null)
                    {
                        var cause = comparer.GenderChange ? ReprescriptionCause.DefaultsForPatient : ReprescriptionCause.LanguageComponent;
                        var represcriptionCase = new ReprescriptionCase { Cause = cause, Programs = programs };
                        represcriptionCases.Add(represcriptionCase);
                    }
                }

                // VAC+ programs are represcribed only when the language moves to or from Japanese,
                // not on other language changes.
                if (comparer.LanguageChangedToOrFromJapanese)
                {
                    var programs = GetAllProgramsWithRationale(sessionData, "FVM.FittingRationale.VACPlus");

                    if (programs != null)
                    {
                        var represcriptionCase = new ReprescriptionCase { Cause = ReprescriptionCause.VacPlusLanguageChanged, Programs = programs };
                        represcriptionCases.Add(represcriptionCase);
                    }
                }

                if (comparer.PatientRationaleChanged || comparer.P1RationaleChanged)
                {
                    var represcriptionCase = new ReprescriptionCase
                    {
                        Cause = ReprescriptionCause.SelectRationaleChanged, Programs = new ProgramSlotDictionary(),
                    };

                    represcriptionCases.Add(represcriptionCase);

                    // A patient rationale change takes precedence and gives each side an empty
                    // slot array; if only the P1 rationale changed, each side lists P1 alone.
                    foreach (var side in strictSides)
                    {
                        if (comparer.PatientRationaleChanged)
                        {
                            represcriptionCase.Programs.Assign(side, new ProgramSlot[0]);
                        }
                        else
                        {
                            represcriptionCase.Programs.Assign(side, new[] { ProgramSlot.P1 });
                        }
                    }
                }

                if (comparer.PersonalizationRuleChanged)
                {
                    var represcriptionCase = new ReprescriptionCase
                    {
                        Cause = ReprescriptionCause.PersonalizationRuleChanged, Programs = new ProgramSlotDictionary(),
                    };

                    represcriptionCases.Add(represcriptionCase);

                    foreach (var side in strictSides)
                    {
                        // A personalization rule change limits the case to P1 on every strict
                        // side.
                        represcriptionCase.Programs.Assign(side, new[] { ProgramSlot.P1 });
                    }
                }
            }

            return represcriptionCases.ToArray();
        }

        /// <summary>
        /// Builds one case shared by all qualifying sides and appends it only if at least one side
        /// qualified. Example: a former child with originalAge 60 and current age 72 gives
        /// ChildAgeIncreased; a former adult, or a child whose age did not rise, gives
        /// DefaultRealEarDataSet.
        /// </summary>
        private static void ReprescribeIfPredictedRecdChanged(
            IAudiogramProcessingEngineService audiogramProcessingEngine,
            SessionData sessionData,
            bool wasChild,
            int originalAge,
            GenderId originalGender,
            List<ReprescriptionCase> represcriptionCases)
        {
            // Without an instrument selection there are no sides to compare, so nothing is added.
            if (sessionData.InstrumentSelection == null)
            {
                return;
            }

            var currentAge = sessionData.ClientData.ClinicalPatient.AgeInMonths;
            var cause = (wasChild && currentAge > originalAge)
                ? ReprescriptionCause.ChildAgeIncreased
                : ReprescriptionCause.DefaultRealEarDataSet;
            var gender = sessionData.ClientData.ClinicalPatient.Gender;

            ReprescriptionCase represcriptionCase = null;

            foreach (var strictSide in sessionData.InstrumentSelection.StrictSides())
            {
                var instrumentSelectionData = sessionData.InstrumentSelection.Value(strictSide);

                // Sides whose RECD came from a measurement are skipped; only a default-data-set
                // RECD is checked against the predicted curve.
                if (sessionData.ClientData.ClinicalPatient.RealEarData.Value(strictSide).DataOriginRECD == RealEarDataOrigin.DefaultDataSet)
                {
                    // Both predictions use the P1 program's rationale and the ThirtyPlusCoupler
                    // setup, so only age and gender differ between the two calls.
                    var rationaleName = instrumentSelectionData.Programs[ProgramId.P1].RationaleName;
                    var originalPredictedSpectrum = audiogramProcessingEngine.GetPredictedRECD(
                        instrumentSelectionData.InstrumentKey,
                        originalAge,
                        originalGender,
                        rationaleName,
                        RECDMeasurementSetup.ThirtyPlusCoupler);

                    var predictedRECD = audiogramProcessingEngine.GetPredictedRECD(
                        instrumentSelectionData.InstrumentKey,
                        currentAge,
                        gender,
                        rationaleName,
                        RECDMeasurementSetup.ThirtyPlusCoupler);

                    // A side qualifies when the spectra differ and the difference is not below the
                    // NAL-NL2/DSL threshold; for any other rationale every inequality qualifies.
                    if (!originalPredictedSpectrum.Equals(predictedRECD) && !IsBelowNAL2orDSLLimit(originalPredictedSpectrum, predictedRECD, rationaleName))
                    {
                        if (represcriptionCase == null)
                        {
                            represcriptionCase = new ReprescriptionCase { Cause = cause, Programs = new ProgramSlotDictionary() };
                        }

                        represcriptionCase.Programs.Assign(strictSide, new ProgramSlot[0]);
                    }
                }
            }

            if (represcriptionCase != null)
            {
                represcriptionCases.Add(represcriptionCase);
            }
        }

        /// <summary>
        /// Averages the absolute difference of the two spectra's values, pairing them by position.
        /// Zip stops at the shorter sequence, and an empty pairing makes Average throw. Example:
        /// values {10, 20} and {10.4, 20.2} give differences 0.4 and 0.2, an average of 0.3, which
        /// is below 0.5, so the change is ignored. Returns false for every other rationale.
        /// </summary>
        private static bool IsBelowNAL2orDSLLimit(Spectrum a, Spectrum b, string rationaleName)
        {
            if (IsNALNl2(rationaleName) || IsDSL(rationaleName))
            {
                var average = a.Values.Zip(b.Values, (x, y) => Math.Abs(x - y)).Average();
                return average < 0.5;
            }

            return false;
        }

        public static bool IsDSL(string rationaleName)
        {
            return rationaleName == "FVM.FittingRationale.DSL50aAdult" || rationaleName == "FVM.FittingRationale.DSL50aPaed";
        }

        public static bool IsNALNl2(string rationaleName)
        {
            return rationaleName == "FVM.FittingRationale.NALNL2";
        }

        /// <summary>
        /// For each strict side, collects the P1 to P4 slots whose program uses the given
        /// rationale; sides with no match get no entry. The result stays null unless at least one
        /// side matched, and callers use that null to skip the case.
        /// </summary>
        private static ProgramSlotDictionary GetAllProgramsWithRationale(SessionData sessionData, string rationale)
        {
            if (sessionData.InstrumentSelection == null)
            {
                return null;
            }

            ProgramSlotDictionary programs = null;

            foreach (var strictSide in sessionData.InstrumentSelection.StrictSides())
            {
                var slots = new List<ProgramSlot>();

                foreach (var programSetup in sessionData.InstrumentSelection.Value(strictSide).Programs.ProgramSetups)
                {
                    // Programs other than P1 to P4 map to Unspecified and are never included.
                    var slot = ToProgramSlot(programSetup.ProgramId);

                    if (slot != ProgramSlot.Unspecified && programSetup.RationaleName == rationale)
                    {
                        slots.Add(slot);
                    }
                }

                if (slots.Count > 0)
                {
                    if (programs == null)
                    {
                        programs = new ProgramSlotDictionary();
                    }

                    programs.Assign(strictSide, slots.ToArray());
                }
            }

            return programs;
        }

        private static ProgramSlot ToProgramSlot(ProgramId programId)
        {
            switch (programId)
            {
                case ProgramId.P1:
                    return ProgramSlot.P1;

                case ProgramId.P2:
                    return ProgramSlot.P2;

                case ProgramId.P3:
                    return ProgramSlot.P3;

                case ProgramId.P4:
                    return ProgramSlot.P4;

                default:
                    return ProgramSlot.Unspecified;
            }
        }
    }
}
