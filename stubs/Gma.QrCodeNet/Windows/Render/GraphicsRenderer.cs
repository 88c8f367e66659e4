// Stand-in for Gma.QrCodeNet (not served on NuGet): only the members the code calls.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    /// <summary>Draws a QR code black on white with System.Drawing.</summary>
    public class GraphicsRenderer : IRenderer
    {
        private readonly FixedModuleSize size;

        public GraphicsRenderer(FixedModuleSize fixedModuleSize)
        {
            size = fixedModuleSize ?? throw new ArgumentNullException(nameof(fixedModuleSize));
        }

        public void WriteToStream(BitMatrix matrix, ImageFormat imageFormat, Stream stream)
        {
            int quietZone = (int)size.QuietZoneModules;
            int moduleSize = Math.Max(1, size.ModuleSize);
            int pixels = (matrix.Width + 2 * quietZone) * moduleSize;
            using (var bitmap = new Bitmap(pixels, pixels, PixelFormat.Format24bppRgb))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    for (int y = 0; y < matrix.Height; y++)
                    {
                        for (int x = 0; x < matrix.Width; x++)
                        {
                            if (matrix[x, y])
                            {
                                graphics.FillRectangle(Brushes.Black, (x + quietZone) * moduleSize, (y + quietZone) * moduleSize, moduleSize, moduleSize);
                            }
                        }
                    }
                }
                bitmap.Save(stream, imageFormat);
            }
        }
    }
}
