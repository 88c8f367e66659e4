// Stand-in for Gma.QrCodeNet (not served on NuGet): only the members the code calls.
using System.Drawing.Imaging;
using System.IO;

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    /// <summary>Draws a QR code's modules as an image.</summary>
    public interface IRenderer
    {
        void WriteToStream(BitMatrix matrix, ImageFormat imageFormat, Stream stream);
    }
}
