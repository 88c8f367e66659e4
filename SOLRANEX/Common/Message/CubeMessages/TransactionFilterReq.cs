using Framework.Definitions;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Transactions a terminal asks for: by reference number, the last one, or those of a date range (yyyyMMddHHmm);
    /// merchant and terminal ids are numbers here, unlike CubeRequestBase.
    /// </summary>
    [DataContract]
    public class TransactionFilterReq : RequestBase
    {
        /// <summary>
        /// Decimal numbers here, whereas CubeRequestBase carries these ids as strings.
        /// </summary>
        [DataMember]
        public decimal CardAcceptorTerminalID { get; set; }

        [DataMember]
        public decimal CardAcceptorIDcode { get; set; }

        [DataMember]
        public string DateTimeLocalTrxn { get; set; }

        /// <summary>
        /// Hash over the request fields, so compute it after they are set.
        /// </summary>
        [DataMember]
        public string SecureHash { get; set; }

        /// <summary>
        /// Picks which of RetrievalRefNr, or DateFrom and DateTo, is read.
        /// </summary>
        [DataMember]
        public Common.Constants.FetchCubeTransactionType FetchType { get; set; }

        [DataMember]
        public string RetrievalRefNr { get; set; }

        /// <summary>
        /// Both bounds are yyyyMMddHHmm text.
        /// </summary>
        [DataMember]
        public string DateFrom { get; set; }

        [DataMember]
        public string DateTo { get; set; }

        /// <summary>
        /// Paging of the result list, in rows.
        /// </summary>
        [DataMember]
        public int DisplayStart { get; set; }

        [DataMember]
        public int DisplayLength { get; set; }

        /// <summary>
        /// Sort column and direction are passed on as text.
        /// </summary>
        [DataMember]
        public string SortCol { get; set; }

        [DataMember]
        public string SortDir { get; set; }
    }
}
