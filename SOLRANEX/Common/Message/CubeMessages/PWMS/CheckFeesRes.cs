/*
 * Answers CheckFeesReq, with Success and Message inherited from PWMSResponseBase. Every figure is
 * text, the flag included, so callers parse each one before comparing or adding.
 */
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// Fees of a wallet payment; amounts in piasters.
    /// </summary>
    [DataContract]
    public class CheckFeesRes : PWMSResponseBase
    {
        /// <summary>
        /// A flag carried as text, not bool. ConvertedAmount, ExchangeFeesAmount and ExRateEquation
        /// sit beside it.
        /// </summary>
        [DataMember]
        public string HasExchangeRate { get; set; }

        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string ConvertedAmount { get; set; }

        [DataMember]
        public string ExchangeFeesAmount { get; set; }

        [DataMember]
        public string ExRateEquation { get; set; }

        [DataMember]
        public string FeesAmount { get; set; }

        /// <summary>
        /// Formatted counterparts of Amount and ConvertedAmount, for display rather than
        /// arithmetic.
        /// </summary>
        [DataMember]
        public string FormatedAmount { get; set; }

        [DataMember]
        public string FormatedConvertedAmount { get; set; }

        [DataMember]
        public string TotalAmount { get; set; }

        [DataMember]
        public string TotalFeesAmount { get; set; }
    }
}
