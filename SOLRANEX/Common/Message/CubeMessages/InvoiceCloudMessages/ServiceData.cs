using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// A biller service (SPId: its parent service) with its fields; AmountTrxn in the currency's minor unit, or Amount.
    /// </summary>
    [DataContract]
    public class ServiceData
    {
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// SPId holds the parent service's Id, so services link to their parents through these ids.
        /// </summary>
        [DataMember]
        public string SPId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public List<FieldData> Fields { get; set; }

        /// <summary>
        /// A long in the minor unit, e.g. 5000 for a two-decimal currency, where Amount would be
        /// 50.00.
        /// </summary>
        [DataMember]
        public long AmountTrxn { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}
