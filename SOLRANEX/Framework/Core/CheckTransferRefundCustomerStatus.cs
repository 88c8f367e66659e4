/*
 * Gives the refund-by-transfer check a concrete request and response type.
 */
using Common.Message.MoMoPayManagement;

namespace Framework.Core
{
    public class CheckRefundCustomerByTransferService : CheckRefundCustomerByTransferService<CheckRefundCustomerByTransferReq, CheckRefundCustomerByTransferRes>
    {

    }
}
