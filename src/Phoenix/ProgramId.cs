/*
 * Identifies programs P1 to P4, with P1 as zero.
 */
namespace Galmeria.Phoenix
{
    public enum ProgramId
    {
        P1,
        P2,
        P3,
        P4
    }
}
