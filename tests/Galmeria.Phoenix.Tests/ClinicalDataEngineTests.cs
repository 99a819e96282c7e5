/*
 * Exercises the clinical data engine through its public calls. Each test builds an engine and a
 * session through the Program factory, both wired to the same left and right instrument keys, then
 * checks the represcription cases, rationale updates and session flags that result. xUnit creates
 * a new class instance for each test, so the two keys are shared only between the engine and the
 * session of one test. The private helpers fix the defaults: rationale per instrument, with
 * NalNl2, VacPlus and DslPaed offered on both sides, and a pediatric session at 48 months for
 * profile changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.Example;
using Galmeria.Phoenix.Stubs;
using Xunit;

namespace Galmeria.Phoenix.Tests
{
    public class ClinicalDataEngineTests
    {
        /// <summary>
        /// A rationale name outside the default list, offered only in the fallback test so that a
        /// child has no DslPaed to take.
        /// </summary>
        private const string DslAdult = "FVM.FittingRationale.DSL50aAdult";

        /// <summary>
        /// Alternative rationale assignment for the theory below, set against
        /// Program.RationalePerHI.
        /// </summary>
        private const string RationalePerProgram = "FSVM.FittingRationaleAssignment.RationalePerProgram";

        /// <summary>
        /// Each key is both the engine's dictionary key for that side's offered rationales and the
        /// session's instrument, so the engine can look up rationales per side; one test also reads
        /// prescribed acoustics back from the left key.
        /// </summary>
        private readonly HipcConfiguration left = new HipcConfiguration();

        private readonly HipcConfiguration right = new HipcConfiguration();

        [Fact]
        public void GetBasicPersonalProfileTakesP1RationaleUnderRationalePerInstrument()
        {
            var engine = this.CreateEngine();
            var session = this.CreateSession(480, FittingMode.StandardFitting);
            // Under rationale per instrument, the instrument's P1 rationale decides the profile's
            // rationale; setting it to VacPlus makes a change the assertions can see.
            session.InstrumentSelection.Left.Programs[ProgramId.P1].RationaleName = Program.VacPlus;

            Assert.Equal(Program.VacPlus, engine.GetBasicPersonalProfile(session).FittingRationale);
            // Reading the profile is expected to write the rationale back to the patient as well
            // as return it.
            Assert.Equal(Program.VacPlus, session.ClientData.ClinicalPatient.FittingRationaleId);
            Assert.Null(engine.GetBasicPersonalProfile(null));
        }

        [Fact]
        public void SetBasicPersonalProfileInPediatricSessionReprescribesNalNl2ProgramsForTonalLanguage()
        {
            var engine = this.CreateEngine();
            var session = this.CreateSession(48, FittingMode.PediatricFitting);
            session.IsSaved = true;
            var profile = engine.GetBasicPersonalProfile(session);
            // zh is expected to map to a tonal language, which changes the language category and
            // so represcribes P1 and P2 on both sides, the programs the test name ties to NalNl2.
            profile.LanguageCode = "zh";

            var represcriptionCase = Assert.Single(engine.SetBasicPersonalProfile(session, profile), c => c.Cause == ReprescriptionCause.LanguageComponent);

            Assert.Equal(new[] { ProgramSlot.P1, ProgramSlot.P2 }, represcriptionCase.Programs.Left);
            Assert.Equal(new[] { ProgramSlot.P1, ProgramSlot.P2 }, represcriptionCase.Programs.Right);
            Assert.Equal("zh", session.ClientData.ClinicalPatient.LanguageCode);
            Assert.Equal(BusinessLogic.AudiogramProcessingEngine.LanguageCategoryId.Tonal, session.ClientData.ClinicalPatient.LanguageCategory);
            // A profile change must mark the session unsaved and flag the personalization profile
            // as updated.
            Assert.False(session.IsSaved);
            Assert.True(session.ClientData.ClinicalPatient.PersonalizationProfileUpdated);
            // Resetting IsSaved shows that writing back an unchanged profile leaves the session
            // saved; a null profile yields no cases.
            session.IsSaved = true;
            engine.SetBasicPersonalProfile(session, engine.GetBasicPersonalProfile(session));
            Assert.True(session.IsSaved);
            Assert.Empty(engine.SetBasicPersonalProfile(session, null));
        }

        [Fact]
        public void IsChildBelow216Months()
        {
            var engine = this.CreateEngine();

            // 215 months is the last child age, so the boundary sits at 216 months, which is 18
            // years.
            Assert.True(engine.IsChild(215));
            Assert.False(engine.IsChild(216));
        }

        [Fact]
        public void GetReprescriptionCasesForAgeAndGenderChangeReprescribesGrowingChild()
        {
            var session = this.CreateSession(48, FittingMode.PediatricFitting);

            // The session holds 48 months and 42 is passed as the earlier age. In the
            // AudiogramProcessingEngine stub the growth term falls from (60-42)/10 = 1.8 to
            // (60-48)/10 = 1.2, a shift of 0.6 to 3.0 across the five bands. The test expects one
            // ChildAgeIncreased case with empty program lists on both sides.
            var represcriptionCase = Assert.Single(this.CreateEngine().GetReprescriptionCasesForAgeAndGenderChange(session, 42, GenderId.Female, false));

            Assert.Equal(ReprescriptionCause.ChildAgeIncreased, represcriptionCase.Cause);
            Assert.Empty(represcriptionCase.Programs.Left);
            Assert.Empty(represcriptionCase.Programs.Right);
        }

        [Fact]
        public void CheckIfMeasurementRecdShallBeReevaluatedWhenChildGrewOlder()
        {
            var session = this.CreateSession(48, FittingMode.PediatricFitting);
            // The test expects a measured RECD, here on the right side, to be flagged for
            // re-evaluation once the child has grown from 42 to 48 months.
            session.ClientData.ClinicalPatient.RealEarData.Right.DataOriginRECD = RealEarDataOrigin.Measurement;

            this.CreateEngine().CheckIfMeasurementRecdShallBeReevaluated(session, 42);

            Assert.True(session.OfficeSession.ReevaluateMeasuredRecd);
        }

        [Fact]
        public void UpdateRationaleGivesAdultWhoBecomesChildTheChildDefaultRationale()
        {
            var session = this.CreateSession(120, FittingMode.StandardFitting);
            // Captured before the update, so the assertion can show that the new rationale gives
            // the left side a new fitting id.
            var fittingId = session.FittingControlState.FittingId.Left;

            // 480 is passed as the earlier age and the session holds 120, so the patient goes from
            // adult to child. The call must report true and set every program on both instruments,
            // and the patient, to DslPaed.
            Assert.True(this.CreateEngine().UpdateRationale(session, 480));

            Assert.All(session.InstrumentSelection.AsEnumerable().SelectMany(i => i.Programs.ProgramSetups), p => Assert.Equal(Program.DslPaed, p.RationaleName));
            Assert.Equal(Program.DslPaed, session.ClientData.ClinicalPatient.FittingRationaleId);
            Assert.NotEqual(fittingId, session.FittingControlState.FittingId.Left);
        }

        [Fact]
        public void UpdateRationaleFallsBackToTheInstrumentsDslRationaleForChild()
        {
            var session = this.CreateSession(120, FittingMode.StandardFitting);

            // Only NalNl2 and DslAdult are offered. With no DslPaed available, the child's P1 is
            // expected to take the instrument's DSL rationale instead.
            this.CreateEngine(Program.RationalePerHI, Program.NalNl2, DslAdult).UpdateRationale(session, 480);

            Assert.Equal(DslAdult, session.InstrumentSelection.Left.Programs[ProgramId.P1].RationaleName);
        }

        [Fact]
        public void ExperienceChangeReprescribesTheChangedSide()
        {
            // Left becomes experienced and right first-time. The expected case carries an empty
            // list for left and none for right, so an empty list and a null list are distinct
            // outcomes.
            var represcriptionCases = this.SetProfileInPediatricSession(p => p.Experience = new Sideable<ClientExperience> { Left = ClientExperience.ExperiencedUser, Right = ClientExperience.FirstTimeUser });

            var represcriptionCase = Assert.Single(represcriptionCases, c => c.Cause == ReprescriptionCause.UnaidedLoudnessPreference);
            Assert.Empty(represcriptionCase.Programs.Left);
            Assert.Null(represcriptionCase.Programs.Right);
        }

        [Fact]
        public void LanguageChangeToJapaneseReprescribesVacPlusPrograms()
        {
            // Japanese is expected to represcribe just P3, the program the test name ties to
            // VacPlus.
            var represcriptionCases = this.SetProfileInPediatricSession(p => p.LanguageCode = "ja");

            var represcriptionCase = Assert.Single(represcriptionCases, c => c.Cause == ReprescriptionCause.VacPlusLanguageChanged);
            Assert.Equal(new[] { ProgramSlot.P3 }, represcriptionCase.Programs.Left);
        }

        [Fact]
        public void PersonalizationRulesAreReprescribedOnlyWhenTheyChange()
        {
            // With rules seeded from the QuestionnairesEngine stub and nothing changed, no case is
            // expected.
            Assert.Empty(this.SetProfileInPediatricSession(p => { }));

            // A stored single Adult rule differs from the rules the QuestionnairesEngine stub
            // gives a 48-month patient, which include a Child rule. One PersonalizationRuleChanged
            // case is expected, on the right side's P1.
            var represcriptionCases = this.SetProfileInPediatricSession(p => { }, new[] { new PersonalizationRule { Value = "Adult" } });

            var represcriptionCase = Assert.Single(represcriptionCases);
            Assert.Equal(ReprescriptionCause.PersonalizationRuleChanged, represcriptionCase.Cause);
            Assert.Equal(new[] { ProgramSlot.P1 }, represcriptionCase.Programs.Right);
        }

        [Fact]
        public void AdultToChildAndGenderChangeReprescribeDefaults()
        {
            var engine = this.CreateEngine();

            // Both sessions hold 120 months. The first passes 480 as the earlier age (adult to
            // child); the second keeps the age and passes Male, so only the gender can differ.
            var adultToChild = engine.GetReprescriptionCasesForAgeAndGenderChange(this.CreateSession(120, FittingMode.StandardFitting), 480, GenderId.Female, false);
            var genderChange = engine.GetReprescriptionCasesForAgeAndGenderChange(this.CreateSession(120, FittingMode.StandardFitting), 120, GenderId.Male, false);

            Assert.Contains(adultToChild, c => c.Cause == ReprescriptionCause.PediatricDefaults && c.Programs.Right.Length == 0);
            var represcriptionCase = Assert.Single(genderChange);
            Assert.Equal(ReprescriptionCause.DefaultsForPatient, represcriptionCase.Cause);
            Assert.Equal(new[] { ProgramSlot.P1, ProgramSlot.P2 }, represcriptionCase.Programs.Left);
        }

        [Theory]
        [InlineData(Program.RationalePerHI, new ProgramSlot[0])]
        [InlineData(RationalePerProgram, new[] { ProgramSlot.P1 })]
        public void RationaleChangeReprescribesByRationaleAssignment(string rationaleAssignment, ProgramSlot[] programs)
        {
            var session = this.CreateSession(120, FittingMode.StandardFitting);

            // The age stays the same and the last argument is true, so the only expected cause is
            // SelectRationaleChanged. The assignment decides whether the left list is empty or
            // just P1.
            var represcriptionCase = Assert.Single(this.CreateEngine(rationaleAssignment).GetReprescriptionCasesForAgeAndGenderChange(session, 120, GenderId.Female, true));

            Assert.Equal(ReprescriptionCause.SelectRationaleChanged, represcriptionCase.Cause);
            Assert.Equal(programs, represcriptionCase.Programs.Left);
        }

        [Theory]
        [InlineData(Program.NalNl2, false)]
        [InlineData(Program.DslPaed, false)]
        [InlineData(Program.VacPlus, true)]
        public void SmallPredictedRecdChangeIsIgnoredForNalNl2AndDsl(string rationaleName, bool represcribed)
        {
            var session = this.CreateSession(48, FittingMode.PediatricFitting);
            session.InstrumentSelection.Left.Programs[ProgramId.P1].RationaleName = rationaleName;
            // With no right instrument, only the left P1 rationale is in play. In the
            // AudiogramProcessingEngine stub, 47 against 48 months moves the growth term from 1.3
            // to 1.2, a shift of only 0.1 to 0.5 across the five bands. The theory expects that to
            // represcribe under VacPlus but not under NalNl2 or DslPaed.
            session.InstrumentSelection.Right = null;

            var represcriptionCases = this.CreateEngine().GetReprescriptionCasesForAgeAndGenderChange(session, 47, GenderId.Female, false);

            Assert.Equal(represcribed, represcriptionCases.Any(c => c.Cause == ReprescriptionCause.ChildAgeIncreased));
        }

        [Fact]
        public void AdultBecomingChildInStandardSessionGetsNewAcoustics()
        {
            var engine = this.CreateEngine();
            var session = this.CreateSession(480, FittingMode.StandardFitting);
            // Set beforehand so the test can see the profile change clear it.
            session.InstrumentSelection.Left.AcousticsVerified = true;
            var profile = engine.GetBasicPersonalProfile(session);
            profile.AgeInMonths = 120;

            engine.SetBasicPersonalProfile(session, profile);

            // The PrescriptionEngine stub picks Earmold for a child, and the test expects that
            // choice on the left instrument key itself. The PediatricFittingModeEngine stub's age
            // rule is expected to switch the session into pediatric fitting.
            Assert.Equal("Earmold", this.left.AcousticOptions);
            Assert.False(session.InstrumentSelection.Left.AcousticsVerified);
            Assert.Equal(FittingMode.PediatricFitting, session.FittingControlState.FittingMode);
        }

        private IClinicalDataEngine CreateEngine(string rationaleAssignment = Program.RationalePerHI, params string[] rationales)
        {
            // A params array given no arguments is empty, not null, so the length check falls back
            // to the default three rationales.
            rationales = rationales.Length > 0 ? rationales : new[] { Program.NalNl2, Program.VacPlus, Program.DslPaed };
            return Program.CreateEngine(rationaleAssignment, new Dictionary<HipcConfiguration, string[]> { { this.left, rationales }, { this.right, rationales } });
        }

        private SessionData CreateSession(int ageInMonths, FittingMode fittingMode)
        {
            return Program.CreateSession(this.left, this.right, ageInMonths, fittingMode);
        }

        private ReprescriptionCase[] SetProfileInPediatricSession(Action<BasicPersonalProfile> change, PersonalizationRule[] personalizationRules = null)
        {
            var engine = this.CreateEngine();
            var session = this.CreateSession(48, FittingMode.PediatricFitting);
            // Seeding the patient's rules before reading the profile gives the engine a baseline
            // to compare against. Without explicit rules, they come from the QuestionnairesEngine
            // stub for the same session.
            session.ClientData.ClinicalPatient.PersonalizationRules = personalizationRules
                ?? new QuestionnairesEngine().GetPersonalizationRules(session.ClientData, session.InstrumentSelection);
            var profile = engine.GetBasicPersonalProfile(session);
            change(profile);

            return engine.SetBasicPersonalProfile(session, profile);
        }
    }
}
