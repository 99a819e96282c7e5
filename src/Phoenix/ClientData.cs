/*
 * Client container that holds the clinical patient record.
 */
namespace Galmeria.Phoenix
{
    public class ClientData
    {
        public ClinicalPatient ClinicalPatient { get; set; }
    }
}
