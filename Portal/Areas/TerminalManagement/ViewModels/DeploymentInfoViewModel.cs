/*
 * Holds a terminal's deployment details: identifiers, names, domain, public key and host. It also
 * holds flags for card, Tahweel, mVisa and pay-on-delivery, along with their account ids.
 */
using System;
using Common.Constants;
namespace Portal.Areas.TerminalManagement.ViewModels
{
    public class DeploymentInfoViewModel
    {
        public string PrimaryMerchant { get; set; }
        /// <summary>
        /// TerminalId is a decimal while NodeId is an int, so one cannot stand in for the other.
        /// </summary>
        public decimal TerminalId { get; set; }
        public int NodeId { get; set; }
        public TerminalTypes TerminalType { get; set; }
        public string SerialNumber { get; set; }
        public string TerminalUserName { get; set; }
        public string MobileNumber { get; set; }
        public string TerminalName { get; set; }
        public string Domain { get; set; }
        public string PublicKey { get; set; }
        public string HostName { get; set; }
        public Boolean IsCard { get; set; }
        public Boolean IsTahweel { get; set; }
        public Boolean IsMVisa { get; set; }
        public string AllowedChannels { get; set; }
        /// <summary>
        /// Only code in the same assembly can assign this flag.
        /// </summary>
        public bool IsPayOnDelivery { get; internal set; }
        public string MerchantIdTahweel { get; set; }
        public string MVisaMerchantAccountId { get; set; }
        public string MVisaAccountId { get; set; }
    }

}
