/*
 * Two enums: external service kinds numbered from 1 to 8, and a two-member pension flag.
 */
using Common.Constants;
using Newtonsoft.Json;

namespace INVCHost.Adaptors
{
    public enum GarvirelExternalServices
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 matches no member.
        /// </summary>
        Policies = 1,
        ProtectionPolicy = 2,
        PensionPolicy = 3,
        Proposals = 4,
        InvestmentNCare = 5,
        RevivalInvestment = 6,
        Saving = 7,
        Education = 8
    }

    public enum GarvirelPensionEnum
    {
        P,
        NP
    }
}
