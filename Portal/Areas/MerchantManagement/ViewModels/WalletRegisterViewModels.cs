/*
 * Groups, for one merchant, node ids, terminal ids and registered flags for a wallet, a web
 * terminal and a VPOS terminal, plus mobile number, user name and mVisa account ids.
 */
namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class WalletRegisterViewModel
    {
        public int WalletNodeId { get; set; }
        /// <summary>
        /// Terminal and merchant ids are decimals, while node ids are ints.
        /// </summary>
        public decimal WalletTerminalId { get; set; }
        public decimal MerchantId { get; set; }
        public string MobileNumber { get; set; }
        public string MerchantUserName { get; set; }
        public int WebTerminalNodeId { get; set; }
        public bool WebTerminalRegistered { get; set; }
        public decimal VPOSTerminalTerminalId { get; set; }
        public int VPOSTerminalNodeId { get; set; }
        public bool VPOSTerminalRegistered { get; set; }
        public decimal WebTerminalTerminalId { get; set; }
        public bool WalletRegistered { get; set; }
        public string MVisaAccountId { get; set; }
        public string MVisaMerchantAccountId { get; set; }
    }
}
