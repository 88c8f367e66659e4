/*
 * Holds one merchant's subscription fee, with the merchant's name and an optional subscription
 * date.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class SubscriptionFees
    {
        public virtual int MerchantRefId { get; set; }
        public virtual string MerchantName { get; set; }
        public virtual DateTime? SubscriptionDate { get; set; }
        public virtual decimal FeeAmount { get; set; }
    }
}
