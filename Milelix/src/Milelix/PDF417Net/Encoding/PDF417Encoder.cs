using System.Collections.Generic;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using ZXing.PDF417.Internal;

namespace Milelix.PDF417Net.Encoding
{
    /// <summary>
    /// PDF417 编码模式
    /// </summary>
    public enum CodeEncodingMode
    {
        Auto,
        Text,
        Binary,
        Numeric
    }

    /// <summary>
    /// PDF417 纠错级别（Auto 按数据量选择）
    /// </summary>
    public enum ErrorCorrectionLevel
    {
        Auto,
        Level0,
        Level1,
        Level2,
        Level3,
        Level4,
        Level5,
        Level6,
        Level7,
        Level8
    }

    /// <summary>
    /// Encodes PDF417 through ZXing.Net.
    /// </summary>
    public static class PDF417Encoder
    {
        /// <summary>
        /// Returns the symbol as a matrix of square modules (true = dark), without quiet zone;
        /// each row of codewords is 4 modules tall. columns is the number of data columns (1-30),
        /// 0 to let the encoder choose. Throws ZXing.WriterException when the text doesn't fit.
        /// </summary>
        public static BitMatrix Encode(string text, CodeEncodingMode mode, ErrorCorrectionLevel level, int columns)
        {
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>
            {
                { EncodeHintType.MARGIN, 0 },
                { EncodeHintType.CHARACTER_SET, "UTF-8" },
                { EncodeHintType.PDF417_COMPACTION, (Compaction)mode },
                { EncodeHintType.ERROR_CORRECTION, level == ErrorCorrectionLevel.Auto ? PDF417ErrorCorrectionLevel.AUTO : (PDF417ErrorCorrectionLevel)(level - ErrorCorrectionLevel.Level0) },
                { EncodeHintType.PDF417_DIMENSIONS, columns > 0 ? new Dimensions(columns, columns, 3, 90) : new Dimensions(1, 30, 3, 90) },
            };
            PDF417Writer writer = new PDF417Writer();
            BitMatrix matrix = writer.encode(text, BarcodeFormat.PDF_417, 0, 0, hints);
            // The writer lays a symbol that is taller than wide on its side; its first row then
            // runs along the start bar, all dark. Asking for a taller size keeps it upright.
            if (matrix[8, 0])
                matrix = writer.encode(text, BarcodeFormat.PDF_417, 0, 1, hints);
            return matrix;
        }
    }
}
