// Stand-in for Gma.QrCodeNet (not served on NuGet): only the members the code calls.
namespace Gma.QrCodeNet.Encoding
{
    /// <summary>Error correction level of a QR code (L 7%, M 15%, Q 25%, H 30% of the code words restorable).</summary>
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }
}
