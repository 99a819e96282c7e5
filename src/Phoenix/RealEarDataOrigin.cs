/*
 * Where RECD data came from; DefaultDataSet is the zero default.
 */
namespace Galmeria.Phoenix
{
    public enum RealEarDataOrigin
    {
        DefaultDataSet,
        Measurement
    }
}
