/*
 * Holds order totals as decimals and creationTime as a DateTime, so JSON that is not a number or a
 * date fails to deserialize. OrderEmvAuthRes and OrderVoidRes extend this class with chargeback
 * data.
 */
using System;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class OrderMagneticRes
    {
        public decimal amount { get; set; }
        public DateTime creationTime { get; set; }
        public string currency { get; set; }
        public string id { get; set; }
        public string merchantCategoryCode { get; set; }
        public string status { get; set; }
        public decimal totalAuthorizedAmount { get; set; }
        public decimal totalCapturedAmount { get; set; }
        public decimal totalRefundedAmount { get; set; }
    }
}
