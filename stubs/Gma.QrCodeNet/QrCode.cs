// Stand-in for Gma.QrCodeNet (not served on NuGet): only the members the code calls.
namespace Gma.QrCodeNet.Encoding
{
    /// <summary>An encoded QR code.</summary>
    public class QrCode
    {
        public QrCode(BitMatrix matrix)
        {
            Matrix = matrix;
        }

        public BitMatrix Matrix { get; }
    }
}
