/*
 * Checks that LanguageHelper reads tonality and ISO group from the language configuration. The
 * first test reads Program.Configuration; the second writes a configuration folder to a temporary
 * directory so that a language entry can lack its tonality.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;
using Galmeria.Phoenix.BusinessLogic.ClientEngine;
using Galmeria.Phoenix.Example;
using Galmeria.Phoenix.Stubs;
using Xunit;

namespace Galmeria.Phoenix.Tests
{
    public class LanguageHelperTests
    {
        [Fact]
        public void TonalityAndIsoGroupComeFromTheLanguageConfiguration()
        {
            Assert.Equal(LanguageCategoryId.Tonal, LanguageHelper.GetTonality(Program.Configuration, "yue"));
            Assert.Equal("IsoGroup3", LanguageHelper.GetIsoGroupForLanguage(Program.Configuration, "ja"));
            // The placeholder for no language selection resolves like an ordinary entry, to
            // NonTonal and IsoGroup0.
            Assert.Equal(LanguageCategoryId.NonTonal, LanguageHelper.GetTonality(Program.Configuration, LanguageHelper.PlaceHolderCodeForNoSelection));
            Assert.Equal("IsoGroup0", LanguageHelper.GetIsoGroupForLanguage(Program.Configuration, LanguageHelper.PlaceHolderCodeForNoSelection));
        }

        [Fact]
        public void LanguageWithoutTonalityIsAConfigurationError()
        {
            // A fresh folder per run, laid out as the ComponentConfiguration stub's
            // <folder>/<component>/<name>.xml path rule expects for component Shared and name
            // LanguageConfiguration.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "Shared"));
            // The single French entry has an ISO code and an English name but no tonality.
            // GetTonality is expected to throw an ArgumentException whose message names the
            // language by its English name.
            new XElement("Languages", new XElement("Language", new XAttribute("IsoCode", "fr"), new XAttribute("EnglishName", "French")))
                .Save(Path.Combine(folder, "Shared", "LanguageConfiguration.xml"));

            var exception = Assert.Throws<ArgumentException>(() => LanguageHelper.GetTonality(new ComponentConfiguration(folder), "fr"));

            Assert.Contains("French", exception.Message);
        }
    }
}
