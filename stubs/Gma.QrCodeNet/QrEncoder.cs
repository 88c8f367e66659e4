// Stand-in for Gma.QrCodeNet (not served on NuGet): only the members the code calls; the encoding is QRCoder's.
using System;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    /// <summary>Encodes text as a QR code of the smallest version that holds it at the error correction level.</summary>
    public class QrEncoder
    {
        // QRCoder surrounds the modules with a quiet zone of 4 modules; Gma's matrix has none.
        private const int QRCoderQuietZone = 4;

        public QrEncoder(ErrorCorrectionLevel errorCorrectionLevel)
        {
            ErrorCorrectionLevel = errorCorrectionLevel;
        }

        public ErrorCorrectionLevel ErrorCorrectionLevel { get; set; }

        public QrCode Encode(string content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, ToEccLevel(ErrorCorrectionLevel)))
            {
                int size = data.ModuleMatrix.Count - 2 * QRCoderQuietZone;
                var modules = new bool[size, size];
                for (int y = 0; y < size; y++)
                {
                    var row = data.ModuleMatrix[y + QRCoderQuietZone];
                    for (int x = 0; x < size; x++)
                    {
                        modules[x, y] = row[x + QRCoderQuietZone];
                    }
                }
                return new QrCode(new BitMatrix(modules));
            }
        }

        public bool TryEncode(string content, out QrCode qrCode)
        {
            try
            {
                qrCode = Encode(content);
                return true;
            }
            catch (Exception)
            {
                qrCode = null;
                return false;
            }
        }

        private static QRCodeGenerator.ECCLevel ToEccLevel(ErrorCorrectionLevel level)
        {
            switch (level)
            {
                case ErrorCorrectionLevel.M:
                    return QRCodeGenerator.ECCLevel.M;
                case ErrorCorrectionLevel.Q:
                    return QRCodeGenerator.ECCLevel.Q;
                case ErrorCorrectionLevel.H:
                    return QRCodeGenerator.ECCLevel.H;
                default:
                    return QRCodeGenerator.ECCLevel.L;
            }
        }
    }
}
