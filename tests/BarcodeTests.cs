/*
 * Checks the Code 128 and EAN-13 generators: their bar patterns and the text shown under the bars.
 */
using Milelix.Barcode1D.Encoding;
using Xunit;

namespace LabelDesigner.Tests
{
    public class BarcodeTests
    {
        [Fact]
        public void Code128_pattern_is_one_digit_a_module_and_shows_the_text()
        {
            string pattern, shown;
            Assert.True(BCGEN1D.GenerateCode128("ABC123", false, Code128CodeSet.Auto, out pattern, out shown));
            Assert.Equal("ABC123", shown);
            // start B is 11010010000, stop 1100011101011
            Assert.StartsWith("22121121111", pattern);
            Assert.EndsWith("2211122212122", pattern);
        }

        [Fact]
        public void Ean13_pads_to_twelve_digits_and_adds_its_check_digit()
        {
            string pattern, shown;
            Assert.True(BCGEN1D.GenerateEAN13("400638133393", false, VerifyCharType.None, out pattern, out shown));
            // The twelve given digits come back with a check digit of 1 appended.
            Assert.Equal("4006381333931", shown);
            // 95 modules is the fixed EAN-13 width: guard bars plus twelve digits of seven modules
            // each.
            Assert.Equal(95, pattern.Length);
            // A short input is padded with zeros to twelve digits before its check digit, here 0,
            // is added.
            Assert.True(BCGEN1D.GenerateEAN13("123", false, VerifyCharType.None, out pattern, out shown));
            Assert.Equal("1230000000000", shown);
        }
    }
}
