/*
 * Small static helpers shared by the client engine. They split children from adults at an age
 * threshold, compare personalization rule arrays without regard to order, look up rationale names
 * per side, and flag a measured RECD for reevaluation after a child's age rises.
 */
using System;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    public static class Helper
    {
        /// <summary>
        /// 216 months is 18 years, so 215 counts as a child and 216 as an adult.
        /// </summary>
        private const int ChildNumberOfMonths = 216;

        public static bool IsChild(int ageInMonths)
        {
            return ageInMonths < ChildNumberOfMonths;
        }

        public static bool IsAdult(int ageInMonths)
        {
            return !IsChild(ageInMonths);
        }

        /// <summary>
        /// Both null is equal, and exactly one null is unequal. Otherwise the arrays are equal when
        /// they have the same count and every rule in each has an Equals match in the other.
        /// Duplicates are not counted by multiplicity, so [A, A, B] and [A, B, B] compare equal.
        /// </summary>
        public static bool ArePersonalizationRulesEqual(
            PersonalizationRule[] first,
            PersonalizationRule[] second,
            string rationale)
        {
            if (first == null)
            {
                return second == null;
            }

            if (second == null)
            {
                return false;
            }

            var firstEnumerable = first.AsEnumerable();
            var secondEnumerable = second.AsEnumerable();

            // Brightness and soft gain rules are only compared for the VAC+ rationale
            if (rationale != null && !rationale.Equals("FVM.FittingRationale.VACPlus"))
            {
                firstEnumerable = first.Where(p => !(p is BrightnessRule));
                firstEnumerable = firstEnumerable.Where(p => !(p is SoftGainRule));
                secondEnumerable = second.Where(p => !(p is BrightnessRule));
                secondEnumerable = secondEnumerable.Where(p => !(p is SoftGainRule));
            }

            return firstEnumerable.Count() == secondEnumerable.Count() &&
                   firstEnumerable.All(p => secondEnumerable.Any(p.Equals)) &&
                   secondEnumerable.All(r => firstEnumerable.Any(r.Equals));
        }

        public static Sideable<string> GetP1RationaleNames(SessionData sessionData)
        {
            var sideable = new Sideable<string>();

            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // Uses the rationale of the first program setup on each side and falls back to the
                // patient's FittingRationaleId. Both Left and Right are always assigned, possibly
                // with null.
                var rationaleName = sessionData?.InstrumentSelection?.Value(side)?.Programs?.ProgramSetups?.FirstOrDefault()?.RationaleName;

                if (rationaleName == null)
                {
                    rationaleName = sessionData?.ClientData?.ClinicalPatient?.FittingRationaleId;
                }

                sideable.Assign(side, rationaleName);
            }

            return sideable;
        }

        internal static void CheckIfMeasurementRecdShallBeReevaluated(SessionData sessionData, int ageFromLastSession)
        {
            // When child goes beyond the AgeInMonth on which the RECD was measured, the patient shall reevaluate his RECD
            if (ageFromLastSession == -1)
            {
                return;
            }

            if (sessionData?.ClientData?.ClinicalPatient != null)
            {
                if (IsChild(ageFromLastSession) && sessionData.ClientData.ClinicalPatient.AgeInMonths > ageFromLastSession)
                {
                    var strictSides = sessionData.InstrumentSelection?.StrictSides();

                    if (strictSides != null)
                    {
                        // The loop stops at the first side with a measured RECD whether or not an
                        // office session exists, so one measured side is enough to set the flag.
                        foreach (var side in strictSides)
                        {
                            if (sessionData.ClientData.ClinicalPatient.RealEarData.Value(side).DataOriginRECD == RealEarDataOrigin.Measurement)
                            {
                                if (sessionData.OfficeSession == null)
                                {
                                    break;
                                }

                                sessionData.OfficeSession.ReevaluateMeasuredRecd = true;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
}
