/*
 * The two sides; Left is zero and the default.
 */
namespace Galmeria.Phoenix
{
    public enum StrictSide
    {
        Left,
        Right
    }
}
