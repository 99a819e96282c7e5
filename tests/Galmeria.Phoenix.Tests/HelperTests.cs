/*
 * Checks two Helper functions on their own: comparing personalization rule lists under a given
 * rationale, and reading each side's P1 rationale from a session built by the Program factory.
 */
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.Example;
using Xunit;

namespace Galmeria.Phoenix.Tests
{
    public class HelperTests
    {
        [Fact]
        public void BrightnessAndSoftGainRulesCountOnlyUnderVacPlus()
        {
            // The two lists share the Adult rule and differ only in a brightness value and an
            // extra soft gain rule. They compare equal under NalNl2 but not under VacPlus, and a
            // null first list compares unequal.
            var first = new PersonalizationRule[] { new PersonalizationRule { Value = "Adult" }, new BrightnessRule { Value = "Tonal" } };
            var second = new PersonalizationRule[] { new PersonalizationRule { Value = "Adult" }, new BrightnessRule { Value = "NonTonal" }, new SoftGainRule { Value = "FirstTimeUser" } };

            Assert.True(Helper.ArePersonalizationRulesEqual(first, second, Program.NalNl2));
            Assert.False(Helper.ArePersonalizationRulesEqual(first, second, Program.VacPlus));
            Assert.False(Helper.ArePersonalizationRulesEqual(null, second, Program.NalNl2));
        }

        [Fact]
        public void SideWithoutInstrumentTakesThePatientsRationale()
        {
            var session = Program.CreateSession(new HipcConfiguration(), new HipcConfiguration(), 480, FittingMode.StandardFitting);
            // Removing the right instrument leaves that side to take the patient's
            // FittingRationaleId, set to VacPlus. The left side keeps the NalNl2 P1 rationale the
            // test expects from the session.
            session.InstrumentSelection.Right = null;
            session.ClientData.ClinicalPatient.FittingRationaleId = Program.VacPlus;

            var rationaleNames = Helper.GetP1RationaleNames(session);

            Assert.Equal(Program.NalNl2, rationaleNames.Left);
            Assert.Equal(Program.VacPlus, rationaleNames.Right);
        }
    }
}
