/*
 * Turns text into 1D barcode patterns, either through a native library for Codabar, Code 39 and
 * ITF 2 of 5 or through ZXing writers for Code 128, Code 93, EAN-8, EAN-13, UPC-E and UPC-A. The
 * ZXing-based methods return one character per module, '2' for a bar and '1' for a space, while
 * the native routines fill their own pattern buffer. Each bool-returning Generate method returns
 * false with an empty pattern on failure, and with the exception message in shownText when one was
 * caught. GenerateAuto picks a symbology by trying ITF, then Codabar, then Code 128, reading its
 * options from the public static fields. The EAN and UPC paths pad or cut the input to a fixed
 * length and append a check digit computed here before encoding.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ZXing;
using ZXing.OneD;
namespace Milelix.Barcode1D.Encoding
{
    public static class BCGEN1D
    {
        /// <summary>
        /// Sizes the native output buffers: 55 * 16 + 10 = 890 characters for the pattern and 55 +
        /// 10 = 65 for the shown text.
        /// </summary>
        public const int MaxBarcodeLen = 55;
        /// <summary>
        /// Each native routine gets the text plus option enums narrowed to their byte values and
        /// writes into the caller's StringBuilder buffers; the wrappers below treat any return of
        /// zero or more as success.
        /// </summary>
        [DllImport("Milelix.Barcode1D.Encoding.bcgen1d.dll", CharSet = CharSet.Ansi)]
        private static extern int DZ1DGenerateCodabar([MarshalAs(UnmanagedType.LPStr)]string csText, bool invalidToDefault, bool showStartStopChar, byte verifyCharType, byte leadingChar, byte tailingChar, StringBuilder encodingResult, StringBuilder shownText);
        [DllImport("Milelix.Barcode1D.Encoding.bcgen1d.dll", CharSet = CharSet.Ansi)]
        private static extern int DZ1DGenerateCode128([MarshalAs(UnmanagedType.LPStr)]string csText, bool invalidToDefault, byte codeSet, StringBuilder encodingResult);
        [DllImport("Milelix.Barcode1D.Encoding.bcgen1d.dll", CharSet = CharSet.Ansi)]
        private static extern int DZ1DGenerateCode39([MarshalAs(UnmanagedType.LPStr)]string csText, bool invalidToDefault, bool showStartStopChar, byte verifyCharType, StringBuilder encodingResult, StringBuilder shownText);
        [DllImport("Milelix.Barcode1D.Encoding.bcgen1d.dll", CharSet = CharSet.Ansi)]
        private static extern int DZ1DGenerateITF25([MarshalAs(UnmanagedType.LPStr)]string csText, bool invalidToDefault, byte verifyCharType, StringBuilder encodingResult, StringBuilder shownText);

        /// <summary>
        /// GenerateAuto reads these options on each call; they are static and public, so a change
        /// made by one caller applies to every later automatic encoding in the process.
        /// </summary>
        public static CodabarLeadingChar Codabar_LeadingChar = CodabarLeadingChar.Auto;
        public static bool Codabar_ShowStartStopChar = false;
        public static CodabarLeadingChar Codabar_TailingChar = CodabarLeadingChar.Auto;
        public static VerifyCharType Codabar_VerifyCharType = VerifyCharType.None;
        public static Code128CodeSet Code128_CodeSet = Code128CodeSet.Auto;
        public static bool Code39_ShowStartStopChar = false;
        public static VerifyCharType Code39_VerifyCharType = VerifyCharType.None;

        /// <summary>
        /// Besides the check type, this decides the ITF parity test in GenerateAuto, because a
        /// check character adds one to the length that must be even.
        /// </summary>
        public static VerifyCharType ITF25_VerifyCharType = VerifyCharType.None;


        /// <summary>
        /// Returns the first symbology that encodes: ITF only when the character count, plus one if
        /// a check character is configured, is even, since ITF encodes digits in pairs; Codabar
        /// only when the text starts and ends with A to D; Code 128 otherwise. For example, "1234"
        /// with no check character is tried as ITF, while "A123B" has odd length and goes on to
        /// Codabar.
        /// </summary>
        public static CodeEncodingType GenerateAuto(string csText, out string encodingResult, out string shownText)
        {
            string encoding;

            // Later attempts overwrite shownText, so on an Invalid result it holds whatever the
            // Code 128 attempt left, such as an exception message.
            shownText = ""; //init

            //check ITF25
            if (((csText.Length+ (ITF25_VerifyCharType==VerifyCharType.None? 0 : 1)) % 2) == 0)
            {
                // A failed ITF attempt falls through to the Codabar and Code 128 checks instead of
                // ending the method.
                if (GenerateITF25(csText, false, ITF25_VerifyCharType, out encoding, out shownText))
                {
                    encodingResult = encoding;

                    return CodeEncodingType.ITF25;
                }
            }

            //check codabar
            if (IsLikeCodabar(csText))
            {
                if (GenerateCodabar(csText, false, Codabar_ShowStartStopChar, Codabar_VerifyCharType, Codabar_LeadingChar, Codabar_TailingChar, out encoding, out shownText))
                {
                    encodingResult = encoding;

                    return CodeEncodingType.Codabar;
                }
            }

            //ok, we finally know it is 128;
            if (GenerateCode128(csText, true, Code128_CodeSet, out encoding,out shownText))
            {
                encodingResult = encoding;

                return CodeEncodingType.Code128;
            }

            //ok, all failed
            encodingResult = "";
            return CodeEncodingType.Invalid;

        }

        /// <summary>
        /// Wraps the native Codabar routine, passing the leading and tailing characters and the
        /// check type as enum bytes. A negative result returns false with an empty shownText. An
        /// exception, for example DllNotFoundException when the native library cannot be loaded,
        /// returns false with its message in shownText.
        /// </summary>
        public static bool GenerateCodabar(string csText, bool invalidToDefault, bool showStartStopChar, VerifyCharType verifyCharType, CodabarLeadingChar leadingChar, CodabarLeadingChar tailingChar, out string encodingResult, out string shownText)
        {
            int result;
            try
            {

                shownText = ""; //init

                StringBuilder encodingResultBuilder = new StringBuilder(MaxBarcodeLen * 16 + 10);
                StringBuilder shownTextBuilder = new StringBuilder(MaxBarcodeLen + 10);

                result = DZ1DGenerateCodabar(csText, invalidToDefault, showStartStopChar, (byte)verifyCharType, (byte)leadingChar, (byte)tailingChar, encodingResultBuilder, shownTextBuilder);

                // On success both buffers are copied out; a negative result skips to the failure
                // return below.
                if (result >= 0)
                {
                    //success
                    encodingResult = encodingResultBuilder.ToString();
                    shownText = shownTextBuilder.ToString();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                Trace.WriteLine("### " + ex.StackTrace);
                shownText = ex.Message;
            }

            encodingResult = "";
            return false;
        }

        /// <summary>
        /// Encodes with the ZXing Code128Writer in codeSet (Auto leaves the choice to the writer), and
        /// the shown text is the input unchanged.
        /// </summary>
        public static bool GenerateCode128(string csText, bool invalidToDefault, Code128CodeSet codeSet, out string encodingResult, out string shownText)
        {
            try
            {

                shownText = ""; //init

                Code128Writer writer = new Code128Writer();
                // For a forced set, the enum's numeric value is cast to a char and sent as a
                // one-character string, so those members must hold the character codes of set
                // names the writer accepts; a null hint map lets the writer choose the sets.
                bool[] code = writer.encode(csText, codeSet == Code128CodeSet.Auto ? null
                    : new System.Collections.Generic.Dictionary<EncodeHintType, object> { { EncodeHintType.FORCE_CODE_SET, ((char)codeSet).ToString() } });
                string contents = "";
                // The pattern length equals the module count, because each module becomes exactly
                // one character.
                foreach (bool line in code)
                {
                    if (line == true)
                    {
                        contents = contents + "2";
                    }
                    else
                    {
                        contents = contents + "1";
                    }
                }
                encodingResult = (new StringBuilder().Append("")).Append(contents).Append("")
                    .ToString();
                shownText = csText;

                return true;
            }
            catch (Exception ex)
            {
                // ZXing throws for content it cannot encode, and the message is handed back in
                // shownText.
                Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                Trace.WriteLine("### " + ex.StackTrace);
                shownText = ex.Message;
            }

            encodingResult = "";
            return false;
        }

        /// <summary>
        /// Encodes with the ZXing Code93Writer; the shown text is the input unchanged.
        /// </summary>
        public static bool GenerateCode93(string csText, out string encodingResult, out string shownText)
        {
            try
            {
                StringBuilder pattern = new StringBuilder();
                foreach (bool bar in new Code93Writer().encode(csText))
                {
                    pattern.Append(bar ? '2' : '1');
                }
                encodingResult = pattern.ToString();
                shownText = csText;
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                shownText = ex.Message;
            }

            encodingResult = "";
            return false;
        }

        /// <summary>
        /// Same native-wrapper flow as GenerateCodabar, without leading or tailing characters.
        /// </summary>
        public static bool GenerateCode39(string csText, bool invalidToDefault, bool showStartStopChar, VerifyCharType verifyCharType, out string encodingResult, out string shownText)
        {
            int result;
            try
            {

                shownText = ""; //init

                StringBuilder encodingResultBuilder = new StringBuilder(MaxBarcodeLen * 16 + 10);
                StringBuilder shownTextBuilder = new StringBuilder(MaxBarcodeLen + 10);

                result = DZ1DGenerateCode39(csText, invalidToDefault, showStartStopChar, (byte)verifyCharType, encodingResultBuilder, shownTextBuilder);

                if (result >= 0)
                {
                    //success
                    encodingResult = encodingResultBuilder.ToString();
                    shownText = shownTextBuilder.ToString();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                Trace.WriteLine("### " + ex.StackTrace);
                shownText = ex.Message;
            }

            encodingResult = "";
            return false;
        }

        /// <summary>
        /// Same native-wrapper flow as GenerateCodabar, with only the check type as an option.
        /// </summary>
        public static bool GenerateITF25(string csText, bool invalidToDefault, VerifyCharType verifyCharType, out string encodingResult, out string shownText)
        {
            int result;
            try
            {

                shownText = ""; //init

                StringBuilder encodingResultBuilder = new StringBuilder(MaxBarcodeLen * 16 + 10);
                StringBuilder shownTextBuilder = new StringBuilder(MaxBarcodeLen + 10);

                result = DZ1DGenerateITF25(csText, invalidToDefault, (byte)verifyCharType, encodingResultBuilder, shownTextBuilder);

                if (result >= 0)
                {
                    //success
                    encodingResult = encodingResultBuilder.ToString();
                    shownText = shownTextBuilder.ToString();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                Trace.WriteLine("### " + ex.StackTrace);
                shownText = ex.Message;
            }

            encodingResult = "";
            return false;
        }

        /// <summary>
        /// Reports whether the text, after trailing '0's are removed, contains "12345" or "1245678"
        /// anywhere; "1234500" and "9912345" both return true. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public static bool isDefaultValue(string defaultValue)
        {
            if (defaultValue.TrimEnd(new char[] { '0' }).IndexOf("12345") >= 0)
            {
                return true;

            }
            if (defaultValue.TrimEnd(new char[] { '0' }).IndexOf("1245678") >= 0) 
            {
                return true;

            }
            return false;
        }

        /// <summary>
        /// Replaces text that isDefaultValue flags with "1234567", pads with '0' or truncates to
        /// seven digits, and encodes them with the EAN8ISBN check digit as the eighth. For "123"
        /// the body is "1230000", the weighted sum 1*3 + 2*1 + 3*3 = 14 gives '6', and "12300006"
        /// is encoded.
        /// </summary>
        public static bool GenerateEAN8(string csText, bool invalidToDefault, VerifyCharType verifyCharType, out string encodingResult, out string shownText)
        {
           
            try {
                shownText = "";//init

                if (isDefaultValue(csText))
                {
                    csText = "1234567";
                }
                char check= ' ';
                check = EAN8ISBN(csText.PadRight(8, '0').Substring(0, 7));
                // EAN8ISBN returns a digit from its table, so the trimmed check is not empty and
                // seven input digits are kept.
                int length = check.ToString().Trim() == "" ? 8 : 7;
                csText = csText.PadRight(8, '0').Substring(0, length)
                    + check.ToString().Trim();
                EAN8Writer writer = new EAN8Writer();
                bool[] code = writer.encode(csText);
                string contents = "";
                foreach (bool line in code)
                {
                    if (line == true)
                    {
                        contents = contents + "2";
                    }
                    else
                    {
                        contents = contents + "1";
                    }
                }
                encodingResult = (new StringBuilder().Append("")).Append(contents).Append("")
                    .ToString();
                // The shown text is exactly the eight digits passed to the writer.
                shownText = csText;
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                Trace.WriteLine("### " + ex.StackTrace);
                shownText = ex.Message;
            }
            encodingResult = "";
            return false;
        }
        /// <summary>
        /// Keeps the first twelve characters of the text padded with '0', replaces any thirteenth
        /// with the EAN13ISBN check digit and encodes the result. For "590123412345" the weighted
        /// sum 83 gives '7', so "5901234123457" is encoded and shown.
        /// </summary>
        public static bool GenerateEAN13(string csText, bool invalidToDefault, VerifyCharType verifyCharType, out string encodingResult, out string shownText)
        {
            try
            {
                shownText = "";//init

                char check = ' ';
                check = EAN13ISBN(csText.PadRight(13, '0').Substring(0, 12));
                csText = csText.PadRight(13, '0').Substring(0,12)
                    + check.ToString().Trim();
                EAN13Writer writer = new EAN13Writer();
                bool[] code = writer.encode(csText);
                string contents = "";
                foreach (bool line in code)
                {
                    if (line == true)
                    {
                        contents = contents + "2";
                    }
                    else
                    {
                        contents = contents + "1";
                    }
                }
                encodingResult = (new StringBuilder().Append("")).Append(contents).Append("")
                    .ToString();
                shownText = csText.Substring(0, 12) + check.ToString();
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                Trace.WriteLine("### " + ex.StackTrace);
                shownText = ex.Message;
            }
            encodingResult = "";
            return false;
        }

        /// <summary>
        /// Prefixes number system '0' and keeps seven characters, so input beyond six is dropped.
        /// Fewer than six characters throw inside the try, and the method returns false with that
        /// message in shownText.
        /// </summary>
        public static bool GenerateUPCE(string csText, bool invalidToDefault, VerifyCharType verifyCharType, out string encodingResult, out string shownText)
        {
            try
            {
                if (csText.Length < 6)
                {
                    throw new Exception("Requested contents should be 6 digits long!");
                
                }
           
                shownText = "";//init
                char check = '0';

            csText = check.ToString().Trim() +csText;
            string code_digit = "";
            csText = csText.PadRight(7, '0').Substring(0, 7);
            // The computed check digit is used only for the shown text; the writer receives the 7
            // digits without it and, like this, takes the check digit of the expanded UPC-A form.
            code_digit = csText + CalculateChecksumDigitModulo10(UPCEReader.convertUPCEtoUPCA(csText)).Substring(11);

            UPCEWriter writer = new UPCEWriter();
            bool[] code = writer.encode(csText);
            string contents = "";
            foreach (bool line in code)
            {
                if (line == true)
                {
                        contents = contents + "2";
                }
                else
                {
                        contents = contents + "1";
                }
            }
            encodingResult = (new StringBuilder().Append("")).Append(contents).Append("")
                .ToString();
                shownText = code_digit;
            return true;
        }
        catch (Exception ex)
            {
                Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                Trace.WriteLine("### " + ex.StackTrace);
                shownText = ex.Message;
            }
        encodingResult = "";
            return false;
        }
        /// <summary>
        /// Keeps the first eleven characters (padded with '0'), lets preencode append the check
        /// digit and a leading '0', and encodes the 13 digits with the EAN-13 writer, since a UPC-A
        /// symbol is an EAN-13 with a leading zero. For "12345678901" the check is 2, the writer
        /// gets "0123456789012" and shownText is "123456789012".
        /// </summary>
        public static bool GenerateUPCA(string csText, bool invalidToDefault, VerifyCharType verifyCharType, out string encodingResult, out string shownText)
        {
            try
            {
                shownText = "";//init
                csText = csText.PadRight(12, '0').Substring(0,11);

                string c = preencode(csText);
                // TrimStart removes every leading zero, so an input such as "03600029145" is shown
                // without its own first zero too.
                csText = c.TrimStart(new char[] { '0' });
                EAN13Writer writer = new EAN13Writer();
                bool[] code = writer.encode(c);
                        string contents = "";
                        foreach (bool line in code)
                        {
                            if (line == true)
                            {
                                contents = contents + "2";
                            }
                            else
                            {
                                contents = contents + "1";
                            }
                        }
                        encodingResult = (new StringBuilder().Append("")).Append(contents).Append("")
                            .ToString();
                shownText = csText;
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("### [" + ex.Source + "] Exception: " + ex.Message);
                Trace.WriteLine("### " + ex.StackTrace);
                shownText = ex.Message;
            }

            encodingResult = "";
            return false;
        }

        /// <summary>
        /// Eleven digits get a check digit with weight 3 on even indexes and 1 on odd ones; twelve
        /// digits are taken as already checked; any other length throws ArgumentException. The
        /// result gets a leading '0' for EAN-13 encoding.
        /// </summary>
        private static string preencode(string contents)
        {
            int length = contents.Length;
            if (length == 11)
            {
                // No check digit present. Calculate it and add it
                int sum = 0;
                for (int i = 0; i < 11; i++)
                {
                    sum += (contents[i] - '0') * (i % 2 == 0 ? 3 : 1);
                }
                // Eleven digits sum to at most 207, so 1000 - sum stays positive and % 10 yields 0
                // to 9; a sum of 98 gives 902 % 10 = 2.
                contents += (1000 - sum) % 10;
            }
            else if (length != 12)
            {
                throw new System.ArgumentException(
                        "Requested contents should be 11 or 12 digits long, but got " + contents.Length);
            }
            return "0" + contents;

        }
        /// <summary>
        /// Weights characters 1, 3, 1, ... from the first, which for a twelve-digit body puts
        /// weight 3 on the digit next to the check position. Characters other than '0' to '9' are
        /// skipped without advancing the weight.
        /// </summary>
        public static char EAN13ISBN(string _Numb)
        {
            int nSum = 0;
            int nFactor = 1;
            string  all = "0123456789";
             string _CheckChar = "01234567890";

            string sNewStr = _Numb;

            for (int i = 0; i < sNewStr.Length; i++)
            {
                char c = sNewStr[i];
                if (all.IndexOf(c) >= 0)
                {
                    nSum = nSum + (c - '0') * nFactor;
                    nFactor = nFactor == 1 ? 3 : 1;
                }
            }

            // 10 - nSum % 10 lies between 1 and 10, and the eleven-character table maps 10 back to
            // '0'. A sum of 83 gives index 7 and '7'; an empty string gives '0'.
            return _CheckChar[10 - nSum % 10];
        }
            
        /// <summary>
        /// Same as EAN13ISBN but starting with weight 3, which suits a seven-digit body; for
        /// "1234567" the sum is 60, so the index is 10 and the check is '0'.
        /// </summary>
        public static char EAN8ISBN(string _Numb)
        {
            int nSum = 0;
            int nFactor = 3;
            string all = "0123456789";
            string _CheckChar = "01234567890";

            string sNewStr = _Numb;

            for (int i = 0; i < sNewStr.Length; i++)
            {
                char c = sNewStr[i];
                if (all.IndexOf(c) >= 0)
                {
                    nSum = nSum + (c - '0') * nFactor;
                    nFactor = nFactor == 1 ? 3 : 1;
                }
            }

            return _CheckChar[10 - nSum % 10];
        }
        /// <summary>
        /// Weights digits from the right, 3 on the last and 1 on the one before, alternating, and
        /// returns the input with the check digit appended. For "12345678901" the sums are 26 and
        /// 20, and 26 * 3 + 20 = 98 gives "123456789012".
        /// </summary>
        public static string CalculateChecksumDigitModulo10(String contents)
        {
            const int oddWeight = 3;
            const int evenWeight = 1;
            int checksum = 0;
            int oddSum = 0;
            int evenSum = 0;
            for (int i = contents.Length - 1; i >= 0; i -= 2)
            {
                oddSum += (contents[i] - '0');
            }
            for (int i = contents.Length - 2; i >= 0; i -= 2)
            {
                evenSum += (contents[i] - '0');
            }

            checksum = (oddSum * oddWeight + evenSum * evenWeight) % 10;
            // The outer % 10 turns a remainder of 0 into check digit 0 instead of 10.
            checksum = (10 - checksum) % 10;
            return contents + checksum.ToString(); 
        }

        /// <summary>
        /// True only for at least three characters whose first and last, ignoring case, are A to D;
        /// "a12b" passes, while "AB" is too short and "A12E" fails on its last character.
        /// </summary>
        private static bool IsLikeCodabar(string csText)
        {
            if (string.IsNullOrEmpty(csText))
            {
                return false;
            }

            if (csText.Length <= 2)
            {
                return false;
            }
            
            //check leading 
            char cLeading = char.ToUpper(csText[0]);
            if (cLeading < 'A' || cLeading > 'D')
            {
                return false;
            }

            // check tailing 
            char cTailing = char.ToUpper(csText[csText.Length -1]);
            if (cTailing < 'A' || cTailing > 'D')
            {
                return false;
            }

            return true;
        }         
     }
}
