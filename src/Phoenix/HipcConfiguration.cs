/*
 * Instrument key whose acoustic options can change only through SetAcousticOptions; it keeps
 * reference equality.
 */
namespace Galmeria.Phoenix
{
    public class HipcConfiguration
    {
        public string AcousticOptions { get; private set; }

        public void SetAcousticOptions(string acousticOptions)
        {
            this.AcousticOptions = acousticOptions;
        }
    }
}
