// Stand-in for the suite's prescription engine: an earmold for a child, an open dome for an adult, not yet verified.
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

namespace Galmeria.Phoenix.Stubs
{
    public class PrescriptionEngine : IPrescriptionEngine
    {
        public Sideable<AcousticConfiguration> PrescribeAcoustics(ClientData clientData, Sideable<InstrumentSelectionData> instrumentSelection, HcpPreferences hcpPreferences)
        {
            var acousticOptions = Helper.IsChild(clientData.ClinicalPatient.AgeInMonths) ? "Earmold" : "OpenDome";
            var acoustics = new Sideable<AcousticConfiguration>();
            foreach (var side in instrumentSelection.StrictSides())
            {
                acoustics.Assign(side, new AcousticConfiguration { AcousticOptions = acousticOptions });
            }

            return acoustics;
        }
    }
}
