using Common.Constants;
using Newtonsoft.Json;

namespace INVCHost.Adaptors
{
    public enum GarvirelExternalServices
    {
        Policies = 1,
        ProtectionPolicy = 2,
        PensionPolicy = 3,
        Proposals = 4
    }

    public enum GarvirelPensionEnum
    {
        P,
        NP
    }
}
