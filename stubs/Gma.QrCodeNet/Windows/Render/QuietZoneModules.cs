// Stand-in for Gma.QrCodeNet (not served on NuGet): only the members the code calls.
namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    /// <summary>Width of the blank border drawn around a QR code, in modules.</summary>
    public enum QuietZoneModules
    {
        Zero = 0,
        Two = 2,
        Four = 4
    }
}
