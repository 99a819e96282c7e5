/*
 * A PersonalizationRule subtype; its runtime type takes part in rule equality.
 */
namespace Galmeria.Phoenix
{
    public class BrightnessRule : PersonalizationRule
    {
    }
}
