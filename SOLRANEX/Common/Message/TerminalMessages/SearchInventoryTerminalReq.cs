/*
 * Search filter for inventory terminals by serial, status, type, model, a start and end date, bank
 * and aggregator.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchInventoryTerminalReq : SearchRequestBase
    {
        [DataMember]
        public string TerminalSerial { get; set; }

        /// <summary>
        /// Every member after the serial string is nullable, so each filter can be left null and
        /// told apart from an explicit 0.
        /// </summary>
        [DataMember]
        public int? StatusID { get; set; }

        [DataMember]
        public int? TerminalTypeId { get; set; }

        [DataMember]
        public int? TerminalModelId { get; set; }

        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public long? AggregatorId { get; set; }
    }
}
