/*
 * Round-trips the module patterns BCGEN1D generates through ZXing's one-dimensional readers, so an
 * independent decoder checks each encoding. Also covers refused input and the order in which
 * GenerateAuto picks a symbology.
 */
using System.Collections.Generic;
using Milelix.Barcode1D.Encoding;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.OneD;

namespace LabelDesigner.Tests
{
    public class NativeBarcodeTests
    {
        // Reads a pattern ('2' bar, '1' space, one a module) back with ZXing's reader.
        private static string Read(string pattern, OneDReader reader)
        {
            // Twenty empty modules on each side give the reader a quiet zone for finding the start
            // pattern. Only '2' sets a bar; everything else stays a space.
            BitArray row = new BitArray(pattern.Length + 40);
            for (int i = 0; i < pattern.Length; i++)
                if (pattern[i] == '2')
                    row[i + 20] = true;
            return reader.decodeRow(0, row, new Dictionary<DecodeHintType, object>()).Text;
        }

        [Fact]
        public void Code39_pattern_reads_back_and_invalid_text_fails_without_a_pattern()
        {
            // As the 1D barcode item asks: invalid text fails instead of turning into the default.
            string pattern, shown;
            Assert.True(BCGEN1D.GenerateCode39("HELLO-39", false, false, VerifyCharType.None, out pattern, out shown));
            Assert.Equal("HELLO-39", shown);
            Assert.Equal("HELLO-39", Read(pattern, new Code39Reader()));
            // Lowercase letters are refused, and the failed call leaves an empty pattern rather
            // than one built from some default text.
            Assert.False(BCGEN1D.GenerateCode39("abc", false, false, VerifyCharType.None, out pattern, out shown));
            Assert.Equal("", pattern);
        }

        [Fact]
        public void GenerateAuto_tries_ITF25_then_Codabar_then_Code128()
        {
            string pattern, shown;
            // All digits and an even count suit interleaved 2 of 5, so the first choice succeeds.
            Assert.Equal(CodeEncodingType.ITF25, BCGEN1D.GenerateAuto("123456", out pattern, out shown));
            Assert.Equal("123456", Read(pattern, new ITFReader()));
            // even length: ITF25 is tried first and refuses the letters
            Assert.Equal(CodeEncodingType.Codabar, BCGEN1D.GenerateAuto("A12B", out pattern, out shown));
            // ZXing's Codabar reader drops the start and stop characters by default, so only the
            // digits between A and B come back.
            Assert.Equal("12", Read(pattern, new CodaBarReader()));
            // ITF25 and Codabar both refuse '#'
            Assert.Equal(CodeEncodingType.Code128, BCGEN1D.GenerateAuto("A1#B", out pattern, out shown));
            Assert.Equal("A1#B", Read(pattern, new Code128Reader()));
        }

        [Fact]
        public void Code93_pattern_reads_back_with_the_text_it_shows()
        {
            string pattern, shown;
            Assert.True(BCGEN1D.GenerateCode93("CODE-93", out pattern, out shown));
            Assert.Equal("CODE-93", shown);
            Assert.Equal("CODE-93", Read(pattern, new Code93Reader()));
        }

        [Fact]
        public void UpcE_shows_the_check_digit_its_bars_carry()
        {
            // 0123450 expands to UPC-A 01200000345, whose check digit is 5
            string pattern, shown;
            Assert.True(BCGEN1D.GenerateUPCE("123450", false, VerifyCharType.None, out pattern, out shown));
            Assert.Equal("01234505", shown);
            // The reader returns all eight digits, number system and check digit included,
            // matching the shown text.
            Assert.Equal(shown, Read(pattern, new UPCEReader()));
        }
    }
}
