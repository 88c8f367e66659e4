using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.NPSMessages
{
    /// <summary>
    /// Answer of RefundSaleNPS: the stored refund transaction and the switch's action code.
    /// </summary>
    public class RefundSaleNPSRes : TransformResponseBase
    {
        public Transaction Transaction { get; set; }

        /// <summary>
        /// ActionCode is a string, so a code with leading zeros keeps them.
        /// </summary>
        public string ActionCode { get; set; }
    }
}
