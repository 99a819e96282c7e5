/*
 * Runs the clinical data engine from start to finish. It builds one engine from a variability
 * model and the shared component configuration. It then creates an adult standard session and a
 * 48-month pediatric session over the same two instrument keys, calls the profile, represcription,
 * rationale, RECD and child-age methods, and prints what each returns. The two sessions share the
 * left and right HipcConfiguration objects, but each session gets its own program lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.QuestionnairesEngine;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;
using Galmeria.Phoenix.Stubs;

namespace Galmeria.Phoenix.Example
{
    public static class Program
    {
        public const string NalNl2 = "FVM.FittingRationale.NALNL2";

        public const string VacPlus = "FVM.FittingRationale.VACPlus";

        public const string DslPaed = "FVM.FittingRationale.DSL50aPaed";

        /// <summary>
        /// Passed to CreateEngine as the FSVM.FittingRationaleAssignment variant.
        /// </summary>
        public const string RationalePerHI = "FSVM.FittingRationaleAssignment.RationalePerHI";

        /// <summary>
        /// Created once and given to every engine that CreateEngine builds. It reads from the
        /// Configuration folder under the application base directory, not the working directory.
        /// </summary>
        public static IQueryComponentConfiguration Configuration { get; } =
            new ComponentConfiguration(Path.Combine(AppContext.BaseDirectory, "Configuration"));

        public static void Main()
        {
            // Two separate instances are needed because HipcConfiguration uses reference equality.
            // One shared instance would add the same dictionary key twice, and the initializer
            // would throw ArgumentException.
            var left = new HipcConfiguration();
            var right = new HipcConfiguration();
            var rationales = new[] { NalNl2, VacPlus, DslPaed };
            IClinicalDataEngine engine = CreateEngine(RationalePerHI, new Dictionary<HipcConfiguration, string[]> { { left, rationales }, { right, rationales } });

            var session = CreateSession(left, right, 480, FittingMode.StandardFitting);
            var profile = engine.GetBasicPersonalProfile(session);
            Console.WriteLine($"GetBasicPersonalProfile: {profile.AgeInMonths} months, {profile.Gender}, {profile.LanguageCode}, {profile.FittingRationale}, {profile.Experience.Left}/{profile.Experience.Right}");

            // Lowers the age from 480 to 120 months on the returned profile, then passes that same
            // object back to SetBasicPersonalProfile.
            profile.AgeInMonths = 120;
            Print("SetBasicPersonalProfile, standard session, adult to child", engine.SetBasicPersonalProfile(session, profile));
            Console.WriteLine($"  acoustics {left.AcousticOptions}/{right.AcousticOptions}, now {session.FittingControlState.FittingMode}");

            var childSession = CreateSession(left, right, 48, FittingMode.PediatricFitting);
            var childProfile = engine.GetBasicPersonalProfile(childSession);
            childProfile.LanguageCode = "zh";
            // Replaces the whole Experience pair instead of editing it; only the left side differs
            // from the session's first-time-user defaults.
            childProfile.Experience = new Sideable<ClientExperience> { Left = ClientExperience.ExperiencedUser, Right = ClientExperience.FirstTimeUser };
            Print("SetBasicPersonalProfile, pediatric session, Mandarin and left experience", engine.SetBasicPersonalProfile(childSession, childProfile));

            // Passes 42 months and Female as the previous values while the session holds 48
            // months, with rationaleChanged false.
            Print("GetReprescriptionCasesForAgeAndGenderChange, 42 to 48 months", engine.GetReprescriptionCasesForAgeAndGenderChange(childSession, 42, GenderId.Female, false));

            var rationaleChanged = engine.UpdateRationale(session, 480);
            // The Programs indexer uses Single, so this line relies on CreateInstrument adding
            // exactly one P1 setup.
            Console.WriteLine($"UpdateRationale, 480 to 120 months: {rationaleChanged}, P1 now {session.InstrumentSelection.Left.Programs[ProgramId.P1].RationaleName}");

            // Marks only the left RECD as measured; the right side keeps DefaultDataSet, the zero
            // value of a new RealEarData.
            childSession.ClientData.ClinicalPatient.RealEarData.Left.DataOriginRECD = RealEarDataOrigin.Measurement;
            engine.CheckIfMeasurementRecdShallBeReevaluated(childSession, 42);
            Console.WriteLine($"CheckIfMeasurementRecdShallBeReevaluated, measured at 42 months: {childSession.OfficeSession.ReevaluateMeasuredRecd}");

            // Checks two adjacent month counts through the integer overload.
            Console.WriteLine($"IsChild: 215 months {engine.IsChild(215)}, 216 months {engine.IsChild(216)}");
        }

        /// <summary>
        /// The variability model gets the given rationale assignment, a fixed ByModelAndFS
        /// availability and the rationale list for each instrument key. Each Lazy receives an
        /// instance that already exists, so every dependency is built here rather than on first
        /// use.
        /// </summary>
        public static IClinicalDataEngine CreateEngine(string rationaleAssignment, IDictionary<HipcConfiguration, string[]> rationalesPerInstrument)
        {
            var variabilityModel = new VariabilityModel(
                new Dictionary<string, string>
                {
                    { "FSVM.FittingRationaleAssignment", rationaleAssignment },
                    { "FSVM.FittingRationaleAvailability", "FSVM.FittingRationaleAvailability.ByModelAndFS" }
                },
                rationalesPerInstrument);

            return new ClinicalDataEngine(
                new Lazy<IQuestionnairesEngine>(new QuestionnairesEngine()),
                new Lazy<IQueryComponentConfiguration>(Configuration),
                new Lazy<IAudiogramProcessingEngineService>(new AudiogramProcessingEngine()),
                new AutoFitEngine(),
                new Lazy<IPrescriptionEngine>(new PrescriptionEngine()),
                new Lazy<IPediatricFittingModeEngine>(new PediatricFittingModeEngine()),
                variabilityModel);
        }

        /// <summary>
        /// Sets English, first-time users on both sides, new real-ear data and new fitting IDs for
        /// each side. Gender, the rationale id and the personalization rules are never set, so
        /// Gender is Female and the other two are null.
        /// </summary>
        public static SessionData CreateSession(HipcConfiguration left, HipcConfiguration right, int ageInMonths, FittingMode fittingMode)
        {
            return new SessionData
            {
                SessionId = Guid.NewGuid(),
                ClientData = new ClientData
                {
                    ClinicalPatient = new ClinicalPatient
                    {
                        AgeInMonths = ageInMonths,
                        LanguageCode = "en",
                        Experience = new Sideable<ClientExperience> { Left = ClientExperience.FirstTimeUser, Right = ClientExperience.FirstTimeUser },
                        RealEarData = new Sideable<RealEarData> { Left = new RealEarData(), Right = new RealEarData() }
                    }
                },
                InstrumentSelection = new Sideable<InstrumentSelectionData> { Left = CreateInstrument(left), Right = CreateInstrument(right) },
                HcpPreferences = new HcpPreferences { ChildDefaultRationale = DslPaed, AdultDefaultRationale = NalNl2 },
                FittingControlState = new FittingControlState
                {
                    FittingMode = fittingMode,
                    FittingId = new Sideable<Guid> { Left = Guid.NewGuid(), Right = Guid.NewGuid() }
                },
                OfficeSession = new OfficeSession()
            };
        }

        /// <summary>
        /// Each call builds a new Programs with P1 and P2 on NalNl2, P3 on VacPlus and no P4, so
        /// the two sides never share setups.
        /// </summary>
        private static InstrumentSelectionData CreateInstrument(HipcConfiguration instrumentKey)
        {
            return new InstrumentSelectionData
            {
                InstrumentKey = instrumentKey,
                Programs = new Programs
                {
                    ProgramSetups =
                    {
                        new ProgramSetup { ProgramId = ProgramId.P1, RationaleName = NalNl2 },
                        new ProgramSetup { ProgramId = ProgramId.P2, RationaleName = NalNl2 },
                        new ProgramSetup { ProgramId = ProgramId.P3, RationaleName = VacPlus }
                    }
                }
            };
        }

        private static void Print(string job, ReprescriptionCase[] represcriptionCases)
        {
            Console.WriteLine($"{job}: {represcriptionCases.Length} case(s)");
            foreach (var represcriptionCase in represcriptionCases)
            {
                Console.WriteLine($"  {represcriptionCase.Cause}: left {Slots(represcriptionCase.Programs.Left)}, right {Slots(represcriptionCase.Programs.Right)}");
            }
        }

        /// <summary>
        /// Formats one side: null gives "none", an empty array gives "all programs", and anything
        /// else gives the slot names joined by spaces, such as "P1 P3".
        /// </summary>
        private static string Slots(ProgramSlot[] slots)
        {
            if (slots == null)
            {
                return "none";
            }

            return slots.Length == 0 ? "all programs" : string.Join(" ", slots.Select(s => s.ToString()));
        }
    }
}
