using Common.Constants;
using Common.DbPropertyLayer;
using System;

namespace Portal.ViewModels
{
    /// <summary>
    /// Display model for one transaction.
    /// </summary>
    public class TransactionViewModel
    {
        public TransactionData Transaction { get; set; }
        /// <summary>
        /// Get or Set Terminal Type name
        /// </summary>
        public string TerminalTypeName { get; set; }
        /// <summary>
        /// Get or Set Host Name
        /// </summary>
        public string HostName { get; set; }
        /// <summary>
        /// Get or Set Transaction entry method type
        /// </summary>
        public string TransactionMethod { get; set; }
        /// <summary>
        /// Get or Set Transaction Type
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Get or Set Transaction Amount
        /// </summary>
        public string AmountTran { get; set; }
        /// <summary>
        /// Get or Set Transaction Total Amount Includes (Tip and Service charge than add it to Transaction Amount)
        /// </summary>
        public string TotalAmountTran { get; set; }
        /// <summary>
        /// Get or Set Transaction Service charge Amount
        /// </summary>
        public string FeesAmount { get; set; }
        /// <summary>
        /// Get or Set Transaction tip Amount
        /// </summary>
        public string TipsAmount { get; set; }
        /// <summary>
        /// MDRValue and MDRCalcValue are both strings, so no arithmetic is done on them here.
        /// </summary>
        public string MDRValue { get; set; }
        public string MerchantName { get; set; }
        public string BankName { get; set; }
        /// <summary>
        /// UserCanRefund is a bool while RefundButton is an int.
        /// </summary>
        public bool UserCanRefund { get; set; }

        public string TransactionResponseCode { get; set; }

        public string BranchName { get; set; }

        public string MDRCalcValue { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public string ExtraInformation { get; set; }
        public int RefundButton { get; set; }

        public bool EnableMultiRefund { get; set; }

        public string RefundReason { get; set; }
        public string RefundSource { get; set; }
        public string RefundUserCreator { get; set; }
        /// <summary>
        /// Typed with MessageFormat from Common.Constants.
        /// </summary>
        public MessageFormat TxnMessageFormat { get; set; }
        public bool IsVoidEnabled { get; set; }
        public string InstallmentCampaign { get; set; }
        public string IPAddress { get; set; }
        public string DeviceFingerprint { get; set; }

        public int OrderSource { get; set; }
        /// <summary>
        /// OrderSource defaults to 0 when unset, while TxnSource and TxnDistinationType stay null.
        /// </summary>
        public int? TxnSource { get; set; }
        public int? TxnDistinationType { get; set; }

    }
}
