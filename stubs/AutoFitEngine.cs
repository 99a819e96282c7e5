// Stand-in for the suite's auto-fit engine: keeps the sides whose REAG correction it was asked to remove.
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

namespace Galmeria.Phoenix.Stubs
{
    public class AutoFitEngine : IAutoFitEngine
    {
        public List<StrictSide> SidesWithoutReagCorrection { get; } = new List<StrictSide>();

        public void RemoveReagCorrection(SessionData sessionData, StrictSide side)
        {
            this.SidesWithoutReagCorrection.Add(side);
        }
    }
}
