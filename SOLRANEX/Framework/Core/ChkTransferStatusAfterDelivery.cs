/*
 * Fixes the after-delivery transfer-status check and settlement to its MoMoPay request and
 * response types, so callers need no type arguments.
 */
using Common.Constants;
using Common.Message.MoMoPayManagement;
using Framework.Definitions;
using Framework.Interfaces;
using SOLRANEX.DBHelper;

namespace Framework.Core
{
    public class ChkTransferStatusAfterDelivery : ChkTransferStatusAfterDelivery<MoMoPayCheckTransferStatusAndSettleTransactionAfterDeliveryReq, MoMoPayCheckTransferStatusAndSettleTransactionAfterDeliveryRes>
    {
      
    }
}
