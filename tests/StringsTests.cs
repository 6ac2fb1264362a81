/*
 * Checks that Strings formats with fewer arguments than placeholders, and its fallback for an
 * unrecognized language code.
 */
using Xunit;

namespace CaldeVan.Tests
{
    public class StringsTests
    {
        [Fact]
        public void FormatWithTooFewArgumentsFillsThePlaceholdersInOrderAndKeepsTheRest()
        {
            Strings.SetLang("en");
            // Two arguments fill {0} and {1}; {2} stays as literal text.
            Assert.Equal("Downloading (a/b) {2}", Strings.F("MpDlFile", "a", "b"));
        }

        [Fact]
        public void AnUnknownLanguageCodeFallsBackToChinese()
        {
            Strings.SetLang("en");
            Strings.SetLang("en-US");
            Assert.Equal("语言", Strings.Get("MnuLang"));
        }
    }
}
