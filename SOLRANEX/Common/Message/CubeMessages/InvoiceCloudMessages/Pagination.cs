/*
 * Carried inside SearchInvoiceTransactionsRes to place one page of a search. As a data contract,
 * each property travels under its own name, so renaming a property changes the field on the wire.
 */
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Where a page of results stands among all results.
    /// </summary>
    [DataContract]
    public class Pagination
    {
        [DataMember]
        public int Page { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public int TotalPages { get; set; }

        [DataMember]
        public int TotalRecords { get; set; }

        [DataMember]
        public bool HasPreviousPage { get; set; }

        [DataMember]
        public bool HasNextPage { get; set; }
    }
}
