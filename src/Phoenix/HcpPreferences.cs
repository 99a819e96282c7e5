/*
 * Default rationale names for children and for adults.
 */
namespace Galmeria.Phoenix
{
    public class HcpPreferences
    {
        public string ChildDefaultRationale { get; set; }

        public string AdultDefaultRationale { get; set; }
    }
}
