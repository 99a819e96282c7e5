/*
 * Flags for re-evaluating a measured RECD and for marking a newly predicted one.
 */
namespace Galmeria.Phoenix
{
    public class OfficeSession
    {
        public bool ReevaluateMeasuredRecd { get; set; }

        public bool IsNewPredictedRecd { get; set; }
    }
}
