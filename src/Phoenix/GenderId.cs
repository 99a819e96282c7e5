/*
 * Gender values; Female is zero, so an unset gender reads as Female.
 */
namespace Galmeria.Phoenix
{
    public enum GenderId
    {
        Female,
        Male
    }
}
