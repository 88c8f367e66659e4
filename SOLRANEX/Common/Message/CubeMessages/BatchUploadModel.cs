/*
 * Carries one chunk of a batch upload. It holds header fields naming the batch, merchant and
 * terminal, the transaction and chunk counts, a checksum for the batch, and this chunk's sequence
 * number and payload. It is serialized under the contract name BatchUploadRequest with abbreviated
 * member names.
 */
using Framework.Definitions.Cube;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    [DataContract(Name = "BatchUploadRequest")]
    public class BatchUploadModel : CubeRequestBase
    {
        [DataMember(Name = "BID")]
        public string BatchID { get; set; }
        [DataMember(Name = "MID")]
        public string MerchantID { get; set; }
        [DataMember(Name = "TID")]
        public string TerminalID { get; set; }
        [DataMember(Name = "STAN")]
        public string STAN { get; set; }
        [DataMember(Name = "LTime")]
        public string LocalTransTime { get; set; }
        [DataMember(Name = "CapDate")]
        public string CaptureDate { get; set; }
        [DataMember(Name = "AC")]
        public string Acquirer { get; set; }
        [DataMember(Name = "Versions")]
        public string Versions { get; set; }
        [DataMember(Name = "TC")]
        public int TransactionCount { get; set; }
        [DataMember(Name = "CC")]
        public int ChunksCount { get; set; }
        [DataMember(Name = "CRC")]
        public long TotalChecksum { get; set; }
        /// <summary>
        /// Sequence number of the chunk carried in this request, sent as SEQ.
        /// </summary>
        [DataMember(Name = "SEQ")]
        public int ChunkSequnce { get; set; }

        [DataMember(Name = "DATA")]
        public string DATA { get; set; }

        /// <summary>
        /// Nullable, so a request can leave the host unset instead of sending 0.
        /// </summary>
        [DataMember(Name = "HostID")]
        public int? HostID { get; set; }
        [DataMember(Name = "TList")]
        public List<TransactionModel> TransactionList { get; set; }
    }
}
