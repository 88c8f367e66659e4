// Stand-in for the AntiVirusScanner package (not served on NuGet).
namespace AntiVirus
{
    /// <summary>What a scan found.</summary>
    public enum ScanResult
    {
        VirusNotFound,
        VirusFound,
        FileNotFound,
        Timeout,
        Error
    }
}
