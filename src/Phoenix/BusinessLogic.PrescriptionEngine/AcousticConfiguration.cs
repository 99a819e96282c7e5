/*
 * Acoustic options prescribed for one side, plus a flag for whether they are verified.
 */
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public class AcousticConfiguration
    {
        public string AcousticOptions { get; set; }

        public bool AcousticsVerified { get; set; }
    }
}
