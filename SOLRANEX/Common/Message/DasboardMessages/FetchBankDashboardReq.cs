/*
 * Request naming the bank whose dashboard is to be fetched.
 */
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    public class  FetchBankDashboardReq : TransformRequestBase
    {
        public long BankId { get; set; }
    }
}
