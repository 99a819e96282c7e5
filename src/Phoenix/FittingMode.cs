/*
 * Standard or pediatric fitting; StandardFitting is the zero default.
 */
namespace Galmeria.Phoenix
{
    public enum FittingMode
    {
        StandardFitting,
        PediatricFitting
    }
}
