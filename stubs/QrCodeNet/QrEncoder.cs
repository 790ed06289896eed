// Stand-in for the QrCode.Net library (namespaces Gma.QrCodeNet.Encoding and
// Gma.QrCodeNet.Encoding.Windows.Render), which no package registry here serves. It holds the
// members the label designer names, and hands the QR encoding on to ZXing.Net.
using System.Collections.Generic;
using Gma.QrCodeNet.Encoding.Windows.Render;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Gma.QrCodeNet.Encoding
{
    /// <summary>
    /// QR error-correction level: about 7%, 15%, 25% and 30% of the symbol can be restored.
    /// </summary>
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }

    public static class QrEncoder
    {
        /// <summary>
        /// Returns the symbol as a matrix of modules (true = dark), surrounded by the quiet zone.
        /// The text is encoded as UTF-8. Throws ZXing.WriterException when it doesn't fit.
        /// </summary>
        public static BitMatrix Encode(string content, ErrorCorrectionLevel level, QuietZoneModules quietZone)
        {
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>
            {
                { EncodeHintType.MARGIN, (int)quietZone },
                { EncodeHintType.CHARACTER_SET, "UTF-8" },
                { EncodeHintType.ERROR_CORRECTION, ToZXing(level) },
            };
            return new QRCodeWriter().encode(content, BarcodeFormat.QR_CODE, 0, 0, hints);
        }

        private static ZXing.QrCode.Internal.ErrorCorrectionLevel ToZXing(ErrorCorrectionLevel level)
        {
            switch (level)
            {
                case ErrorCorrectionLevel.L: return ZXing.QrCode.Internal.ErrorCorrectionLevel.L;
                case ErrorCorrectionLevel.Q: return ZXing.QrCode.Internal.ErrorCorrectionLevel.Q;
                case ErrorCorrectionLevel.H: return ZXing.QrCode.Internal.ErrorCorrectionLevel.H;
                default: return ZXing.QrCode.Internal.ErrorCorrectionLevel.M;
            }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    /// <summary>
    /// Width of the blank margin around a QR symbol, in modules.
    /// </summary>
    public enum QuietZoneModules
    {
        Zero = 0,
        Two = 2,
        Four = 4
    }
}
