using CyroTix.Mobile.Helper;
using CyroTix.Mobile.UI.Pages.Card.Model;
using Xunit;

namespace CyroTix.Tests.Part009
{
    public class HelperTests
    {
        [Theory]
        [InlineData("Bericht.PDF", "application/pdf")]
        [InlineData("foto.png", "image/jpeg")]
        [InlineData("liste.xlsx", "application/vnd.ms-excel")]
        [InlineData("archiv.zip", "*/*")]
        public void GetMimeType_DecidesByTheLowercasedSuffix(string fileName, string expected)
        {
            Assert.Equal(expected, FileHelper.GetMimeType(fileName));
        }

        [Fact]
        public void GetFileExtension_TakesTheTextAfterTheLastDot()
        {
            Assert.Equal("pdf", FileHelper.GetFileExtension("a.b.pdf"));
            // A null name gives an empty extension, not an exception.
            Assert.Equal(string.Empty, FileHelper.GetFileExtension(null));
        }

        [Fact]
        public void GetFormattedCardName_JoinsOnlyANonEmptySecondPart()
        {
            Assert.Equal("Aufträge - Offen", CardNameFormatter.GetFormattedCardName("Aufträge", "Offen"));
            // With an empty second part, no " - " separator is added.
            Assert.Equal("Aufträge", CardNameFormatter.GetFormattedCardName("Aufträge", ""));
        }
    }
}
