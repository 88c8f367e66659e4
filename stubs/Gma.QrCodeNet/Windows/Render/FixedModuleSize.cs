// Stand-in for Gma.QrCodeNet (not served on NuGet): only the members the code calls.
namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    /// <summary>Drawing size of a QR code: each module a square of ModuleSize pixels, with the quiet zone around.</summary>
    public class FixedModuleSize
    {
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZoneModules)
        {
            ModuleSize = moduleSize;
            QuietZoneModules = quietZoneModules;
        }

        public int ModuleSize { get; }

        public QuietZoneModules QuietZoneModules { get; }
    }
}
