/*
 * Records pay-on-delivery for an order at the invoice host, then orders the delivery when the
 * merchant's bank has a YellowBird host. The invoice call comes first, so a failure there stops
 * before any delivery is ordered. If the delivery order then fails, the operation still throws,
 * even though the invoice host has already accepted the request.
 */
using System.Linq;
using System.Net;
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Common.Message.IntegrationMessages.Invoice;
using Common.Message.IntegrationMessages.YellowBirdDelivery;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using PayInterface.Messages.Cube;
using SOLRANEX.Adapters;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// The payer of a payment order (by its id) pays on delivery: the invoice host (its PayOnDelivery service) keeps the
    /// delivery's address, date and mobile number and tells the payer by SMS; where the merchant's bank has a delivery
    /// host (YellowBird), the delivery from the merchant to the payer is ordered there.
    /// </summary>
    public class PayOnDelivery : PayLinkOperationBase<PayOnDeliveryReq, PayOnDeliveryServiceResponse>
    {
        protected override void ExecuteInternal(PayOnDeliveryReq requestParameter, PayOnDeliveryServiceResponse responseParameter)
        {
            var request = new PayOnDeliveryExReq
            {
                OrderId = requestParameter.OrderId,
                NotificationValue = requestParameter.NotificationValue,
                PayerName = requestParameter.PayerName,
                PayerAddress = requestParameter.PayerAddress,
                PreferredDate = requestParameter.PreferredDate
            };
            // Only Success and Message of the common invoice response type are read here.
            var response = InvoiceCloudCommunicator.Instance.SendRequest<InvoiceCloudResponseBase>(request, InvoiceCloudCommunicatorServices.PayOnDelivery, RequestLanguage);
            if (response == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            if (!response.Success)
            {
                throw new SOLRANEXBusinessException(response.Message);
            }
            // Runs only after the invoice host reported success.
            OrderDelivery(requestParameter);
            responseParameter.Success = true;
        }

        /// <summary>
        /// Passed as the adapter's TransactionTypeId for the delivery request.
        /// </summary>
        private const int DeliveryRequest = 0;

        /// <summary>The delivery host's delivery from the merchant (pick-up) to the payer (drop-off).</summary>
        private void OrderDelivery(PayOnDeliveryReq requestParameter)
        {
            // A bank with no YellowBird host is not an error: the method returns and the
            // pay-on-delivery succeeds without a delivery order.
            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.MessageFormat == MessageFormat.YellowBirdDelivery && h.BankId == requestMerchant.BankId);
            if (host == null)
            {
                return;
            }
            // CountryCode stays null when the merchant's country is not in the cached list.
            var country = CacheManager.Instance.CountryList.FirstOrDefault(c => c.Id == requestMerchant.CountryId);
            var adapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
            adapter.TransactionTypeId = DeliveryRequest;
            // The pick-up is the merchant's name, contact phone and first address line. The
            // drop-off is the payer's name, address and notification value, which is used as the
            // phone.
            adapter.AdditionalData = new YellowBirdDeliveryInternalReq
            {
                action = "delivery",
                CountryCode = country == null ? null : country.Iso,
                PickUpContactInfo = new YellowBirdContactInfo { name = requestMerchant.MerchantName, phone = requestMerchant.ContactPersonPhone, address = requestMerchant.Address1 },
                DropOffContactInfo = new YellowBirdContactInfo { name = requestParameter.PayerName, phone = requestParameter.NotificationValue, address = requestParameter.PayerAddress }
            };
            // An empty ExecuteTransactionReq is passed, because the delivery details travel in
            // AdditionalData.
            var request = adapter.ConvertToExternalRequest(new ExecuteTransactionReq(), host.MessageFormat);
            ExternalRequest = JsonConvert.SerializeObject(request);
            var delivery = host.SendMessage(request) as HttpHostResponse;
            // The raw response text is stored before the status check, so it is kept even when the
            // delivery fails.
            ExternalResponse = delivery == null ? null : delivery.ResponseStr;
            // Only HTTP 200 counts as success. Any other status, or a response that is not an
            // HttpHostResponse, ends in DeliveryNotOrdered.
            if (delivery == null || delivery.ResponseCode != HttpStatusCode.OK)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.DeliveryNotOrdered);
            }
        }
    }
}
