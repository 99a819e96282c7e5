/*
 * Program slots P1 to P4 plus Unspecified, which is zero; so P1 is 1 here but 0 in ProgramId.
 */
namespace Galmeria.Phoenix
{
    public enum ProgramSlot
    {
        Unspecified,
        P1,
        P2,
        P3,
        P4
    }
}
