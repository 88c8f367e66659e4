using System;
using Newtonsoft.Json;

namespace INVCHost.Messages
{
    public partial class OrdersSearchReq
    {
        /// <summary>The insertion time sort column (SortCol "InsertionDateTime" sorts by the order's CreationTime).</summary>
        [JsonIgnore]
        public DateTime? InsertionDateTime { get; set; }
    }

    public partial class PaymentOrderSearchModel
    {
        /// <summary>The order's CreationTime: its InsertionDateTime.</summary>
        [JsonIgnore]
        public DateTime CreationTime
        {
            // CreationTime only aliases InsertionDateTime, so reading or writing either one always
            // affects the same value.
            get { return InsertionDateTime; }
            set { InsertionDateTime = value; }
        }
    }
}
