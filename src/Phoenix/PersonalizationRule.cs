/*
 * Base rule holding a string value. Two rules are equal only when both the runtime type and Value
 * match, so a BrightnessRule never equals a SoftGainRule. Copy makes a shallow clone that keeps
 * the subtype.
 */
namespace Galmeria.Phoenix
{
    public class PersonalizationRule
    {
        public string Value { get; set; }

        public PersonalizationRule Copy()
        {
            return (PersonalizationRule)this.MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            return obj != null && obj.GetType() == this.GetType() && ((PersonalizationRule)obj).Value == this.Value;
        }

        public override int GetHashCode()
        {
            return this.Value?.GetHashCode() ?? 0;
        }
    }
}
