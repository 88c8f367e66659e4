namespace Common.Constants
{
    /// <summary>
    /// Constants of the MTN MoMo Pay integration.
    /// </summary>
    public static class MOMOPayConstants
    {
        /// <summary>MoMo partyIdType of a payer or payee (sent by name).</summary>
        public enum PartyIdTypeEnum
        {
            /// <summary>
            /// There are no explicit values; since these are sent by name, the spelling matters,
            /// not the number.
            /// </summary>
            MSISDN,
            EMAIL,
            PARTY_CODE
        }

        /// <summary>The MoMo API calls (also stored as the type of a call-back request).</summary>
        public enum MOMOPayTransactionType
        {
            /// <summary>
            /// Also saved as a call-back request type, so existing numbers must stay as they are.
            /// </summary>
            Sale = 1,
            Refund = 2,
            CheckRefund = 3,
            Transfer = 4,
            GetTransferStatus = 5,
            CheckTransferStatus = 6,
            TransferDelivery = 7,
            TransferToConsumer = 8,
            Logistics = 9,
            PullPayment = 10,
            WalletPay = 11,
            GetR2PStatus = 12,
            RetrieveR2pTransactionInfo = 13,
            RefundFromOVAToMerchant = 14
        }

        /// <summary>AMS transaction types of MoMo Pay movements (lookup transaction type ids).</summary>
        public enum MOMOPayTransactionTypes
        {
            PayCommissions = 998
        }

        /// <summary>Refund status told to the merchant (sent by name).</summary>
        public enum MomoRefundStatus
        {
            /// <summary>
            /// Successful, Rejected and Pending alias SUCCESS, FAILED and PENDING; since the status
            /// is sent by name, ToString of an aliased value may give either name.
            /// </summary>
            SUCCESS = 1,
            Successful = SUCCESS,
            FAILED = 2,
            Rejected = FAILED,
            PENDING = 3,
            Pending = PENDING
        }

        /// <summary>State of a MoMo call-back request.</summary>
        public enum CallBackStatusType
        {
            Pending = 1,
            CallBackSuccess = 2,
            Timeout = 3
        }
    }
}
