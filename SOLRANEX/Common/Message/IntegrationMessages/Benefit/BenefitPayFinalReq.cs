/*
 * A plain two-string payload that pairs an id with trandata, with no base class or serialization
 * attributes.
 */
using System;

namespace Common.Message.IntegrationMessages.Benefit
{
    public class BenefitPayFinalReq
    {
        public String id { get; set; }
        public String trandata { get; set; }
    }
}
