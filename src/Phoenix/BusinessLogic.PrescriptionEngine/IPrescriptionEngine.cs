/*
 * Contract for prescribing acoustics for both sides from client data, instrument selection and
 * HcpPreferences.
 */
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IPrescriptionEngine
    {
        Sideable<AcousticConfiguration> PrescribeAcoustics(ClientData clientData, Sideable<InstrumentSelectionData> instrumentSelection, HcpPreferences hcpPreferences);
    }
}
