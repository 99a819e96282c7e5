/*
 * Contract that works out the personalization rules for a client and its instrument selection.
 */
namespace Galmeria.Phoenix.BusinessLogic.QuestionnairesEngine
{
    public interface IQuestionnairesEngine
    {
        PersonalizationRule[] GetPersonalizationRules(ClientData clientData, Sideable<InstrumentSelectionData> instrumentSelection);
    }
}
