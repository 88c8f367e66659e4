/*
 * Fetches a pay link's order from the invoice host and shapes it for the pay page. Execute picks
 * one of two paths. If the request names a merchant and terminal, the base pipeline runs directly
 * and ExecuteInternal asks the host for the order of that merchant. If it does not, the secure
 * hash may be checked, the order is fetched with merchant 0, and its merchant and terminal are
 * copied onto the request before the base pipeline runs anonymously. The order field carries the
 * order found in Execute into ExecuteInternal, so the host is asked once per call.
 */
using System;
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Common.Message.IntegrationMessages.Invoice;
using Framework.Core;
using Framework.Manager;
using PayInterface.Messages.Cube;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// The payment order of a pay link, asked of the invoice host (its OrderDetailsInq service) by the link's POID, with the
    /// merchant's address, logo and terms. A link carrying only the POID is checked against the (empty) ids it carries
    /// and then runs for the order's own merchant and terminal. The host's order state is answered as the pay page reads
    /// it: IsPaid for a paid or refunded order, OrderStatus 2 (cancelled) for a failed or expired one, else 0.
    /// </summary>
    public class FetchOrderDetails : PayLinkOperationBase<FetchOrderDetailsReq, OrderDetailsInqResponse>
    {
        /// <summary>
        /// The OrderStatus answered for every order that is not failed or expired.
        /// </summary>
        private const int OrderOpen = 0;
        /// <summary>
        /// The OrderStatus answered for failed and expired orders.
        /// </summary>
        private const int OrderCancelled = 2;

        /// <summary>
        /// Set by Execute on the POID-only path; otherwise still null when ExecuteInternal runs.
        /// </summary>
        private OrderDetailsInqExternalRes order;

        protected override void Execute(FetchOrderDetailsReq requestParameter, OrderDetailsInqResponse responseParameter)
        {
            // Both ids present: the regular pipeline loads this merchant and terminal, and
            // FindOrder runs later with that merchant's id.
            if (!string.IsNullOrWhiteSpace(requestParameter.MerchantId) && !string.IsNullOrWhiteSpace(requestParameter.TerminalId))
            {
                base.Execute(requestParameter, responseParameter);
                return;
            }
            try
            {
                // The hash is only checked when the SecureHashEnabled setting is on, and a failing
                // hash stops the call before the host is asked.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled) && !IsSecureHashValid(requestParameter))
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }
                // No merchant is known yet on this path, so 0 is passed as the merchant id.
                order = FindOrder(requestParameter, 0);
            }
            catch (Exception ex)
            {
                // Errors on this path happen before base.Execute, so they are written into the
                // response with SetFailure and the call ends.
                OperationResult.SetFailure(responseParameter, ex, null, CommunicationLogId);
                return;
            }
            // Copying the order's own ids makes its merchant and terminal the ones base.Execute
            // loads as requestMerchant and requestTerminal.
            requestParameter.MerchantId = order.MerchantId;
            requestParameter.TerminalId = order.TerminalId;
            AllowAnonymous = true;
            base.Execute(requestParameter, responseParameter);
        }

        protected override void ExecuteInternal(FetchOrderDetailsReq requestParameter, OrderDetailsInqResponse responseParameter)
        {
            // Null only on the path where the request named its merchant and terminal.
            if (order == null)
            {
                order = FindOrder(requestParameter, Convert.ToInt64(requestMerchant.MerchantId));
            }
            // On the POID-only path this always matches, because the ids were copied from the
            // order. On the other path it rejects an order of a different merchant.
            if (order.MerchantId != requestParameter.MerchantId)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }

            responseParameter.Id = order.Id;
            responseParameter.MerchantId = order.MerchantId;
            responseParameter.TerminalId = order.TerminalId;
            // The order's own merchant name and terminal public key win when they are present;
            // otherwise the loaded merchant's and terminal's values are used.
            responseParameter.MerchantName = string.IsNullOrWhiteSpace(order.MerchantName) ? requestMerchant.MerchantName : order.MerchantName;
            responseParameter.MerchantAddress = requestMerchant.Address1;
            responseParameter.PayerName = order.PayerName;
            responseParameter.PayerAddress = order.PayerAddress;
            responseParameter.PreferredDate = order.PreferredDate;
            responseParameter.BillerRefNumber = order.BillerRefNumber;
            responseParameter.Amount = order.Amount;
            responseParameter.Currency = order.Currency;
            responseParameter.PaymentMethod = PayPageChannels(order.PaymentMethod);
            responseParameter.NotificationMethod = order.NotificationMethod;
            responseParameter.NotificationValue = order.NotificationValue;
            responseParameter.MaxNumberOfPayment = order.MaxNumberOfPayment;
            responseParameter.CallBackURL = order.CallBackURL;
            responseParameter.TerminalPublicKey = string.IsNullOrWhiteSpace(order.TerminalPublicKey) ? requestTerminal.WT_PublicKey : order.TerminalPublicKey;
            responseParameter.ExpiryDateTime = order.ExpiryDateTime;
            responseParameter.CreationTime = order.CreationTime;
            responseParameter.Description = order.Description;
            responseParameter.YallaCode = order.YallaCode;
            responseParameter.YallaPay = requestMerchant.YallaPay && requestTerminal.YallaPay;
            responseParameter.Is3DS = requestMerchant.Enforce3DSecure;
            responseParameter.IsmVisa = requestTerminal.IsMVisa && !requestTerminal.SuspendmVisa;
            responseParameter.IsTahweel = requestTerminal.IsTahweel && !requestTerminal.SuspendTahweel;
            responseParameter.IsPayOnDelivery = requestTerminal.IsPayOnDelivery;
            responseParameter.IsPresentment = requestMerchant.IsPresentment;
            responseParameter.TermsAndConditionsEnabled = requestMerchant.TermsAndConditionsEnabled;
            responseParameter.TermsAndConditions = requestMerchant.TermsAndConditions;
            if (requestMerchant.Logo != null && requestMerchant.Logo.Length > 0)
            {
                responseParameter.MerchantLogo = Convert.ToBase64String(requestMerchant.Logo);
            }

            // The host's status is converted through int into OrderPaymentStatus.
            var status = (OrderPaymentStatus)(int)order.OrderStatus;
            // Paid if the host flags it or the status is Paid or Refunded.
            responseParameter.IsPaid = order.IsPaid || status == OrderPaymentStatus.Paid || status == OrderPaymentStatus.Refunded;
            // For example, Expired answers 2, while Paid answers 0 with IsPaid true.
            responseParameter.OrderStatus = status == OrderPaymentStatus.Failed || status == OrderPaymentStatus.Expired
                ? OrderCancelled : OrderOpen;
            responseParameter.Success = true;
        }

        /// <summary>
        /// The pay page's channels (1 card, 2 wallet, 3 both) of the invoice host's payment method: its wallet methods
        /// (6 Tahweel and mVisa, 8 either of them) are the wallet, 7 (wallets and card) both; the others are the same.
        /// </summary>
        private static int PayPageChannels(int paymentMethod)
        {
            // Traced: 6 and 8 give 2, 7 gives 3, and 1 stays 1.
            return paymentMethod == 6 || paymentMethod == 8 ? 2 : paymentMethod == 7 ? 3 : paymentMethod;
        }

        /// <summary>The order of the POID (of the merchant when merchantId is set) from the invoice host.</summary>
        private OrderDetailsInqExternalRes FindOrder(FetchOrderDetailsReq requestParameter, long merchantId)
        {
            // An empty POID is rejected before any host call.
            if (string.IsNullOrWhiteSpace(requestParameter.POID))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            var request = new OrderDetailsInqExternalReq
            {
                POID = requestParameter.POID,
                VisitorDomain = requestParameter.VisitorDomain,
                PaymentMethodFromLightBox = requestParameter.PaymentMethodFromLightBox,
                MerchantId = merchantId
            };
            // The lookup goes to the host's Lookup_OrderDetails service in the request's language.
            var response = InvoiceCloudCommunicator.Instance.SendRequest<OrderDetailsInqExternalRes>(request, InvoiceCloudCommunicatorServices.Lookup_OrderDetails, RequestLanguage);
            // A null reply is treated as a connection failure.
            if (response == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            // A refusal from the host is passed on as a business error carrying the host's own
            // message.
            if (!response.Success)
            {
                throw new SOLRANEXBusinessException(response.Message);
            }
            return response;
        }
    }
}
