// Stand-in for the suite's questionnaires engine: personalization rules taken from the patient's experience, language and age.
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.BusinessLogic.QuestionnairesEngine;

namespace Galmeria.Phoenix.Stubs
{
    public class QuestionnairesEngine : IQuestionnairesEngine
    {
        public PersonalizationRule[] GetPersonalizationRules(ClientData clientData, Sideable<InstrumentSelectionData> instrumentSelection)
        {
            var patient = clientData.ClinicalPatient;
            var rules = new List<PersonalizationRule>
            {
                new BrightnessRule { Value = patient.LanguageCategory.ToString() },
                new PersonalizationRule { Value = Helper.IsChild(patient.AgeInMonths) ? "Child" : "Adult" }
            };

            if (patient.Experience != null && patient.Experience.AsEnumerable().Contains(ClientExperience.FirstTimeUser))
            {
                rules.Add(new SoftGainRule { Value = ClientExperience.FirstTimeUser.ToString() });
            }

            return rules.ToArray();
        }
    }
}
