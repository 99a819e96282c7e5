/*
 * Pairs a represcription cause with the affected program slots per side.
 */
namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    public class ReprescriptionCase
    {
        public ReprescriptionCause Cause { get; set; }

        public Sideable<ProgramSlot[]> Programs { get; set; }
    }
}
