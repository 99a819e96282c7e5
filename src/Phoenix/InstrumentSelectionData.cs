/*
 * One side's instrument: its key, its program setups and a flag for whether its acoustics are
 * verified.
 */
namespace Galmeria.Phoenix
{
    public class InstrumentSelectionData
    {
        public HipcConfiguration InstrumentKey { get; set; }

        public Programs Programs { get; set; }

        public bool AcousticsVerified { get; set; }
    }
}
