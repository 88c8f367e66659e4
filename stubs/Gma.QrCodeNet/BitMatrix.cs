// Stand-in for Gma.QrCodeNet (not served on NuGet): only the members the code calls.
namespace Gma.QrCodeNet.Encoding
{
    /// <summary>The modules of a QR code without its quiet zone: true is a dark module, indexed [x, y].</summary>
    public class BitMatrix
    {
        public BitMatrix(bool[,] internalArray)
        {
            InternalArray = internalArray;
        }

        public bool[,] InternalArray { get; }

        public int Width
        {
            get { return InternalArray.GetLength(0); }
        }

        public int Height
        {
            get { return InternalArray.GetLength(1); }
        }

        public bool this[int x, int y]
        {
            get { return InternalArray[x, y]; }
        }
    }
}
