using System;
using System.Web;

namespace Portal.ViewModels
{
    /// <summary>
    /// Receipt data. Amounts, dates and ids are mostly strings, so values are formatted before
    /// assignment.
    /// </summary>
    public class TransactionReceiptModel
    {
        public string MonoLogo { get; set; }
        public string MerchantName { get; set; }
        public string MerchantAddress { get; set; }
        public string MerchantID { get; set; }
        public string BatchNo { get; set; }
        public string ReceiptNo { get; set; }
        public string STAN { get; set; }
        public string TerminalID { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// An int here, while TransactionType is a string.
        /// </summary>
        public int TransactionChannel { get; set; }
        public string StatusEn { get; set; }
        public string StatusAr { get; set; }
        public string CardNo { get; set; }
        public string CardType { get; set; }
        public string Amount { get; set; }
        public string TotalAmount { get; set; }
        public string FeeAmount { get; set; }
        public string TipAmount { get; set; }
        public string AuthCode { get; set; }
        public string RRN { get; set; }
        
        /// <summary>
        /// Transaction Entry Method Type e.g. Magnetic Stripe, 
        /// </summary>
        public string TransactionMethod { get; set; } 
        /// <summary>
        /// Transaction Date of Request
        /// </summary>
        public string Date { get; set; }
        /// <summary>
        /// Transaction Time of Request
        /// </summary>
        public string Time { get; set; }
        public string CardHolderName { get; set; }
        public string PinValidationMsg { get; set; }
        /// <summary>
        /// The signature image is held as a string, not as bytes.
        /// </summary>
        public string SigImgData { get; set; }
        /// <summary>
        /// TxnId is a long here, while the capture, refund and void models use int.
        /// </summary>
        public long TxnId { get; set; }
        public bool IsTahweel { get; set; }
        public string TerminalName { get; set; }

        public string ExtraInformation { get; set; }

        /// <summary>
        /// Get or Set Invoice Accounts (OwnerOfService Owner CompanyName)
        /// </summary>
        public int InvoiceAccountsCount { get; set; }
        /// <summary>
        /// Get or Set Original Transaction ResponseCode
        /// </summary>
        public int? ResponseCode { get; set; }
        /// <summary>
        /// InvoiceAccountsCount and InvoiceServicesCount default to 0 when unset.
        /// </summary>
        public int InvoiceServicesCount { get; set; }
        /// <summary>
        /// Get or Set PIN Verification for EMV Transaction
        /// </summary>
        public string PinVerifiedMsg { get; set; }

        /// <summary>
        /// Get or Set How transaction type
        /// </summary>
        public int TxnTypeId { get; set; }

        /// <summary>
        /// A string, as in TransactionViewModel.
        /// </summary>
        public string InstallmentCampaign { get; set; }
    }
}
