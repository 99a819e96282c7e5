/*
 * Per-side real-ear data recording where the RECD values came from.
 */
namespace Galmeria.Phoenix
{
    public class RealEarData
    {
        public RealEarDataOrigin DataOriginRECD { get; set; }
    }
}
