using System.IO;
using QRCoder;

namespace INVCHost.Manager
{
    /// <summary>A QR code of a text (the ISO QR string of a payment order): Init, TryEncode, then Render as PNG.</summary>
    public class CodeDescriptor
    {
        public string Content;
        public int ModuleSize;
        private QRCodeData data;

        public static CodeDescriptor Init(string content)
        {
            return string.IsNullOrEmpty(content) ? null : new CodeDescriptor { Content = content, ModuleSize = 4 };
        }

        public bool TryEncode()
        {
            using (var generator = new QRCodeGenerator())
                data = generator.CreateQrCode(Content, QRCodeGenerator.ECCLevel.L);
            return data != null;
        }

        public void Render(Stream stream)
        {
            byte[] png = new PngByteQRCode(data).GetGraphic(ModuleSize);
            stream.Write(png, 0, png.Length);
        }
    }
}
