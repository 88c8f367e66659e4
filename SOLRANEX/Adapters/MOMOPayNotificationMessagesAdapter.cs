/*
 * Builds the MOMOPay notification request from AdditionalData according to TransactionTypeId: 0
 * copies body, from and to into a NotificationReq, 1 or 2 send the V2 request object as it is, and
 * any other value yields null.
 */
using Common.Message.IntegrationMessages.MOMOPay;
using System.Linq;

namespace SOLRANEX.Adapters
{
    public class MOMOPayNotificationMessagesAdapter : HTTPMessagesAdapter
    {
        public override Common.Message.IntegrationMessages.ExternalRequestBase ConvertToExternalRequest(Common.Message.CubeMessages.ExecuteTransactionReq internalRequest, Common.Constants.MessageFormat format)
        {
            if(TransactionTypeId == 0)
            {
                var _additionalData = AdditionalData != null ? (MOMOPayNotificationExternalReq)AdditionalData : new MOMOPayNotificationExternalReq();
                return new Common.Message.IntegrationMessages.MOMOPayNotification.NotificationReq()
                {
                    body = _additionalData.body,
                    from = _additionalData.from,
                    to = _additionalData.to
                };
            }
            else if(TransactionTypeId == 1 || TransactionTypeId == 2)
            {
                var _additionalData = AdditionalData != null ? (MOMOPayNotificationV2ExternalReq)AdditionalData : new MOMOPayNotificationV2ExternalReq();
                // The AdditionalData object itself is returned, not a copy, so later changes to
                // either one affect both.
                return _additionalData;
            }

            return null;
        }
    }
}
