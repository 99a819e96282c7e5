/*
 * Another PersonalizationRule subtype, kept apart from BrightnessRule in equality by its type.
 */
namespace Galmeria.Phoenix
{
    public class SoftGainRule : PersonalizationRule
    {
    }
}
