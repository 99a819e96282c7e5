/*
 * Marks a language as tonal or non-tonal; NonTonal is the zero default.
 */
namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine
{
    public enum LanguageCategoryId
    {
        NonTonal,
        Tonal
    }
}
