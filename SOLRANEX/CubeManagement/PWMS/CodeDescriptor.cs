/*
 * Encodes a text into a QR module matrix with QrCodeNet and can render that matrix as a BMP. It
 * also provides a standalone converter that turns a bitmap into 1-bit monochrome. Init sets the
 * encoding settings. Only a successful TryEncode assigns Matrix, so TryEncode must succeed before
 * Render runs or anything reads Matrix. ConvertTo1Bit reads the image as 24-bit RGB, stores each
 * pixel as a signed grey value, and thresholds those values with Floyd–Steinberg error diffusion
 * into a Format1bppIndexed bitmap of the same size.
 */
using System;

using System.Drawing;

using System.Drawing.Imaging;

using System.IO;

using System.Runtime.InteropServices;

using Gma.QrCodeNet.Encoding;

using Gma.QrCodeNet.Encoding.Windows.Render;


namespace SOLRANEX.CubeManagement.PWMS
{
    public class CodeDescriptor
    {
        public ErrorCorrectionLevel Ecl;

        public string Content;

        public QuietZoneModules QuietZones;

        public int ModuleSize;

        public BitMatrix Matrix;

        /// <summary>
        /// The defaults are error-correction level L, a quiet zone of two modules and one pixel per
        /// module.
        /// </summary>
        public static CodeDescriptor Init(string content)
        {
            return new CodeDescriptor
            {
                Ecl = ErrorCorrectionLevel.L,

                Content = content,

                QuietZones = QuietZoneModules.Two,

                ModuleSize = 1
            };
        }

        /// <summary>
        /// Returns false and leaves Matrix unchanged when the QR encoder cannot encode Content at
        /// level Ecl.
        /// </summary>
        public bool TryEncode()
        {
            QrEncoder qrEncoder = new QrEncoder(Ecl);

            QrCode qrCode;

            if (!qrEncoder.TryEncode(Content, out qrCode))
            {
                return false;
            }

            Matrix = qrCode.Matrix;

            return true;
        }

        internal void Render(MemoryStream ms)
        {
            IRenderer renderer = new GraphicsRenderer(new FixedModuleSize(ModuleSize, QuietZones));

            // Writes a BMP into the caller's stream. Matrix must already have been set by
            // TryEncode.
            renderer.WriteToStream(Matrix, ImageFormat.Bmp, ms);
        }

        public static Bitmap ConvertTo1Bit(Bitmap input)

        {

            // Pixels are packed most-significant bit first. For example, pixel x=10 goes into byte
            // 1 with mask 32.
            byte[] bitMask = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };



            //make an empty bitmap the same size as original

            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);



            // Holds grey values scaled to about -32..32 and indexed [x, y]. Error from
            // already-processed pixels is added here before a pixel is thresholded.
            sbyte[,] ditherArray = new sbyte[input.Width, input.Height];



            BitmapData data = input.LockBits(new Rectangle(0, 0, input.Width, input.Height),

                                             ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

            try

            {

                IntPtr pointer = data.Scan0;

                byte[] scanLine = new byte[data.Stride];



                for (int y = 0; y < data.Height; y++)

                {

                    // Each row is copied separately because Stride can be wider than the Width*3
                    // bytes of pixel data.
                    Marshal.Copy(pointer, scanLine, 0, scanLine.Length);



                    // Pixels are stored as blue, green, red, so offset +2 is red. A grey level of
                    // 0.75 becomes 64*(0.75-0.5)=16.
                    for (int x = 0; x < input.Width; x++)

                    {

                        // calculate greyscale

                        ditherArray[x, y] = (sbyte)(64 * (GetGreyLevel(scanLine[x * 3 + 2],

                                                                       scanLine[x * 3 + 1],

                                                                       scanLine[x * 3]) - .5));

                    }



                    pointer += data.Stride;

                }

            }

            finally

            {

                input.UnlockBits(data);

            }



            // set dithering destination image to 1 bit mono

            BitmapData outputData = output.LockBits(new Rectangle(0, 0, output.Width, output.Height),

                                   ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);

            try

            {

                IntPtr pointer = outputData.Scan0;



                for (int y = 0; y < outputData.Height; y++)

                {

                    // Each row starts from a fresh zeroed buffer, so only the bits set below are
                    // 1.
                    byte[] scanLine = new byte[outputData.Stride];



                    for (int x = 0; x < input.Width; x++)

                    {

                        bool doDither = (ditherArray[x, y] > 0); // 50% threshold dither test



                        if (doDither)

                        {

                            // 8 pixels packed into each byte

                            scanLine[x / 8] = (byte)(scanLine[x / 8] | bitMask[x % 8]);

                        }



                        // distribute quantization error across neighbouring pixels

                        sbyte error = (sbyte)(ditherArray[x, y] - (doDither ? 32 : -32));



                        // Floyd–Steinberg weights of 7/16, 3/16, 5/16 and 1/16 spread the error to
                        // the right and to the three pixels below. For example, a value of 16 sets
                        // the bit with error 16-32=-16, and the right neighbour gets 7*-16/16=-7.
                        if (x < input.Width - 1) ditherArray[x + 1, y] += (sbyte)(7 * error / 16);



                        if (y < input.Height - 1)

                        {

                            if (x > 0)

                                ditherArray[x - 1, y + 1] += (sbyte)(3 * error / 16);



                            ditherArray[x, y + 1] += (sbyte)(5 * error / 16);



                            if (x < input.Width - 1)

                                ditherArray[x + 1, y + 1] += (sbyte)(error / 16);

                        }

                    }



                    // copy to bitmap bytes to destination bitmap

                    Marshal.Copy(scanLine, 0, pointer, outputData.Stride);



                    pointer += outputData.Stride;

                }

            }

            finally

            {

                output.UnlockBits(outputData);

            }



            return output;

        }

        public static double GetGreyLevel(byte r, byte g, byte b)

        {

            // Luma weights of 0.299, 0.587 and 0.114 are divided by 255, which gives 0.0 for black
            // up to 1.0 for white.
            return (((r * 0.299) + (g * 0.587) + (b * 0.114)) / 255);

        }
    }
}
