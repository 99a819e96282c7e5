// Stand-in for the suite's pediatric fitting mode engine: a child's session enters pediatric fitting.
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine;

namespace Galmeria.Phoenix.Stubs
{
    public class PediatricFittingModeEngine : IPediatricFittingModeEngine
    {
        public void TryToEnterPediatricFittingMode(SessionData sessionData)
        {
            if (Helper.IsChild(sessionData.ClientData.ClinicalPatient.AgeInMonths))
            {
                sessionData.FittingControlState.FittingMode = FittingMode.PediatricFitting;
            }
        }
    }
}
