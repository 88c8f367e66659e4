using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Searches the invoices paid on the terminal between two dates, by invoice or customer mobile, a page at a time.
    /// </summary>
    [DataContract]
    public class SearchInvoiceTransactionsReq : CubeRequestBase
    {
        /// <summary>
        /// The dates travel as strings, and this type fixes no format for them.
        /// </summary>
        [DataMember]
        public string FromDate { get; set; }

        [DataMember]
        public string ToDate { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        /// <summary>
        /// UseMobile makes MobileNumber the search key instead of InvoiceNo.
        /// </summary>
        [DataMember]
        public bool UseMobile { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        /// <summary>
        /// Page and PageSize are strings here but ints in the returned Pagination.
        /// </summary>
        [DataMember]
        public string Page { get; set; }

        [DataMember]
        public string PageSize { get; set; }
    }
}
