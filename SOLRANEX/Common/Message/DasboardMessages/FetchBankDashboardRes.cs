/*
 * Response wrapping a single BankDashboard object.
 */
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    public class FetchBankDashboardRes : TransformResponseBase
    {
        public BankDashboard Dashboard { get; set; }
    }
}
