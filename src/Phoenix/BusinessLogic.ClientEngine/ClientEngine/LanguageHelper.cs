/*
 * Reads language settings from the shared LanguageConfiguration document to classify a language
 * code by tonality and ISO group and to recognise Japanese. The placeholder code "None" is handled
 * before any lookup and maps to non-tonal and IsoGroup0. Any other code must match exactly one
 * Language element, or the lookup throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

namespace Galmeria.Phoenix.BusinessLogic.ClientEngine
{
    public static class LanguageHelper
    {
        public static string PlaceHolderCodeForNoSelection { get; } = "None";

        public static string InternalAttributeName { get; } = "InternalName";

        public static string IsoCodeAttributeName { get; } = "IsoCode";

        public static string EnglishNameAttributeName { get; } = "EnglishName";

        public static string JapaneseCode { get; } = "ja";

        /// <summary>
        /// Reads the KeyRef of the element's Tonality child. A missing child, or any value other
        /// than Tonal or NonTonal, throws ArgumentException naming the language.
        /// </summary>
        public static LanguageCategoryId GetTonality(
            IQueryComponentConfiguration componentConfiguration,
            string languageCode)
        {
            if (PlaceHolderCodeForNoSelection.Equals(languageCode))
            {
                return LanguageCategoryId.NonTonal;
            }

            var languageElement = GetLanguageElement(componentConfiguration, languageCode);
            var isoCode = languageElement?.Attribute(IsoCodeAttributeName)?.Value ?? "??";
            var languageEnglishName = languageElement?.Attribute(EnglishNameAttributeName)?.Value ?? "unknown";
            var tonality = languageElement?.Element("Tonality")?.Attribute("KeyRef")?.Value;

            switch (tonality)
            {
                case "Tonal":
                    return LanguageCategoryId.Tonal;
                case "NonTonal":
                    return LanguageCategoryId.NonTonal;
            }

            throw new ArgumentException(
                FormattableString.Invariant(
                    $"Tonality property configuration error with language {languageEnglishName} (language code: {isoCode})"));
        }

        /// <summary>
        /// Returns the KeyRef of the IsoGroup child; a missing or empty value throws
        /// ArgumentException naming the code.
        /// </summary>
        public static string GetIsoGroupForLanguage(IQueryComponentConfiguration componentConfiguration, string languageCode)
        {
            if (PlaceHolderCodeForNoSelection.Equals(languageCode))
            {
                return "IsoGroup0";
            }

            var isoGroup = GetLanguageElement(componentConfiguration, languageCode)?.Element("IsoGroup")?.Attribute("KeyRef")?.Value;
            if (string.IsNullOrEmpty(isoGroup))
            {
                throw new ArgumentException(FormattableString.Invariant($"The iso group value returned from {languageCode} is {isoGroup}, which is not a valid value."));
            }

            return isoGroup;
        }

        public static IEnumerable<XElement> GetLanguageElements(IQueryComponentConfiguration componentConfiguration)
        {
            return componentConfiguration.GetConfigurationDocument("Shared", "LanguageConfiguration")
                .Descendants("Languages")
                .Descendants("Language");
        }

        /// <summary>
        /// Exact, case-sensitive match against "ja"; other spellings or region-qualified codes do
        /// not count.
        /// </summary>
        public static bool IsJapanese(string languageCode)
        {
            return languageCode == JapaneseCode;
        }

        /// <summary>
        /// An element with an InternalName attribute matches only on that name, and one without it
        /// matches on IsoCode. Single throws InvalidOperationException when no element, or more
        /// than one, matches, so an unknown code fails here rather than returning null.
        /// </summary>
        private static XElement GetLanguageElement(IQueryComponentConfiguration componentConfiguration, string languageCode)
        {
            if (PlaceHolderCodeForNoSelection.Equals(languageCode))
            {
                // Return unselected element
                return null;
            }

            return GetLanguageElements(componentConfiguration).Single(
                l =>
                    (l.Attribute(IsoCodeAttributeName).Value.Equals(languageCode) && l.Attribute(InternalAttributeName) == null)
                    || (l.Attribute(InternalAttributeName) != null && l.Attribute(InternalAttributeName).Value.Equals(languageCode)));
        }
    }
}
