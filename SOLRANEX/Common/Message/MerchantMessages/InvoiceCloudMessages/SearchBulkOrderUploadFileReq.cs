/*
 * Search request for uploaded bulk order files, filtering by merchant, file name, insertion time
 * range and status.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages.InvoiceCloudMessages
{
    [DataContract]
    public class SearchBulkOrderUploadFileReq : SearchRequestBase
    {
        [DataMember]
        public int? MerchantRefId { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public DateTime? InsertionDateTimeFrom { get; set; }

        [DataMember]
        public DateTime? InsertionDateTimeTo { get; set; }

        /// <summary>
        /// Status is an int code whose values are not defined in these messages.
        /// </summary>
        [DataMember]
        public int? Status { get; set; }
    }
}
