/*
 * Contract for reading and writing a session's personal profile and for deciding child status from
 * a month count, client data or patient. The set and represcription methods return cases that name
 * a cause and the affected program slots per side. UpdateRationale and the RECD check take the
 * earlier age so they can compare it with the current one.
 */
namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    public interface IClinicalDataEngine
    {
        BasicPersonalProfile GetBasicPersonalProfile(SessionData sessionData);

        ReprescriptionCase[] SetBasicPersonalProfile(SessionData sessionData, BasicPersonalProfile personalProfile);

        bool IsChild(int ageInMonths);

        bool IsChild(ClientData clientData);

        bool IsChild(ClinicalPatient clinicalPatient);

        ReprescriptionCase[] GetReprescriptionCasesForAgeAndGenderChange(SessionData sessionData, int previousAge, GenderId previousGender, bool rationaleChanged);

        void CheckIfMeasurementRecdShallBeReevaluated(SessionData sessionData, int originalAge);

        bool UpdateRationale(SessionData sessionData, int previousAge);
    }
}
