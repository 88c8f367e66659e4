/*
 * Takes a card payment from the pay page along a path chosen by what the request carries: a
 * returning 3-D Secure token, an Apple Pay token, a saved card, touch points or a plain card.
 * Unless the card is sent to authentication or points cover the whole amount, the path ends in
 * Pay, which runs ExecuteTransaction and, on approval, confirms any payment order and local
 * invoice. A card that needs authentication is stored encrypted as a ThreeDSTransaction under a
 * fresh token, and the call ends there. A later call with that token decrypts the stored request,
 * authenticates it, pays and builds a hashed return URL. The fields payWithPoints and walletHostId
 * carry state between methods within one operation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Common.Constants;
using Common.Constants.Resources;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Common.Message.IntegrationMessages.Invoice;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using TransactionType = Common.Constants.TransactionType;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// A card payment of the pay page (a sale on the web, ExecuteTransaction routing it to the card's host). When the
    /// merchant enforces 3-D Secure and its gateway (MPGS or CyberSource: Check3DS) finds the card enrolled, the payment
    /// waits (ThreeDSTransaction) and the answer sends the card holder to the pay page's 3-D Secure step
    /// (ThreeDSChecker/Check3DS with the payment's token, whence to the ACS); the pay page then sends the token back with
    /// the ACS's result, the gateway checks the authentication (Process3DS) and the payment is made with it, the answer
    /// naming the page to return to (ReturnURL with the outcome). A payment of a payment order (NotifyOrderPayment) is made
    /// only while the order can be paid, and confirms the order paid.
    /// </summary>
    public class DorreNoCard : PayLinkOperationBase<DorreNoCardReq, DorreNoCardResponse>
    {
        /// <summary>
        /// Ids sent to Check3DS and Process3DS. GatewayId maps MPGS to MPGSGatewayId, CyberSource
        /// to CyberSourceGatewayId, and any other format to 0.
        /// </summary>
        private const int MPGSGatewayId = 3;
        private const int CyberSourceGatewayId = 4;
        private const int ThreeDSWaiting = 0;
        /// <summary>
        /// The value CompleteAuthenticatedPayment passes to CompleteThreeDSTransaction when a
        /// waiting payment is taken up.
        /// </summary>
        private const int ThreeDSCompleted = 1;
        /// <summary>
        /// Status values of the invoice cloud's Invoices table. PayLocalInvoice picks only unpaid
        /// or partly paid invoices and sets them to paid or partly paid.
        /// </summary>
        private const int LocalInvoiceUnpaid = 0;
        private const int LocalInvoicePaid = 1;
        private const int LocalInvoicePartiallyPaid = 2;

        /// <summary>
        /// PAN and cvv2 are masked on the request object itself for serialization and then put
        /// back, because the same object goes on to be paid. A null or empty cvv2 is left as it is;
        /// a three-digit one is logged as "XXX".
        /// </summary>
        protected override string GetRequestForLog(DorreNoCardReq requestParameter)
        {
            string pan = requestParameter.PAN, cvv2 = requestParameter.cvv2;
            requestParameter.PAN = pan.MaskCard();
            requestParameter.cvv2 = string.IsNullOrEmpty(cvv2) ? cvv2 : new string('X', cvv2.Length);
            var logged = JsonConvert.SerializeObject(requestParameter);
            requestParameter.PAN = pan;
            requestParameter.cvv2 = cvv2;
            return logged;
        }

        protected override void ExecuteInternal(DorreNoCardReq requestParameter, DorreNoCardResponse responseParameter)
        {
            // A returning token is handled first, because that call carries no card data: the card
            // is in the stored request.
            if (!string.IsNullOrWhiteSpace(requestParameter.ThreeDSTxnId))
            {
                CompleteAuthenticatedPayment(requestParameter, responseParameter);
                return;
            }
            if (!string.IsNullOrWhiteSpace(requestParameter.ApplePayPaymentToken))
            {
                PayWithApplePay(requestParameter, responseParameter);
                return;
            }
            if (requestParameter.TokenCardId > 0)
            {
                // This comes before validation, because it replaces the PAN and expiry with the
                // saved card's values.
                UseSavedCard(requestParameter);
            }
            // The expiry must be exactly four characters, and the amount must be positive.
            if (string.IsNullOrWhiteSpace(requestParameter.PAN) || string.IsNullOrWhiteSpace(requestParameter.DateExpiration)
                || requestParameter.DateExpiration.Length != 4 || requestParameter.AmountTrxn <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            // The order is checked before any points or card payment, so an order that is paid or
            // closed throws before money moves.
            CheckOrder(requestParameter);
            if (requestParameter.IsDorreNoPoint)
            {
                PayWithPoints(requestParameter, responseParameter);
                return;
            }

            var gateway = ThreeDSGateway(requestParameter.PAN);
            // 3-D Secure runs only when the channel enforces it, the request does not disable it
            // and a gateway is found. Otherwise the card is paid with no authentication.
            if (merchantChannel.Enforce3DSecure && !requestParameter.Disable3DS && gateway != null)
            {
                // The token in "N" form (32 hex digits, no hyphens) is what the pay page sends
                // back as ThreeDSTxnId. The same ids query serves both the Process3DS response URL
                // and the Check3DS page URL.
                var token = Guid.NewGuid();
                string lightbox = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.LightboxURL).TrimEnd('/');
                string ids = string.Format("token={0}&MID={1}&TID={2}", token.ToString("N"), requestParameter.MerchantId, requestParameter.TerminalId);
                string responseUrl = lightbox + "/ThreeDSChecker/Process3DS?" + ids;
                // Check3DS is given the amount plus the fee, the same total the sale charges. For
                // example, 1000 plus a fee of 50 is checked as 1050.
                var check = new Check3DS { AllowAnonymous = true, RequestLanguage = RequestLanguage }.ExecuteOperation(new Check3DSReq
                {
                    MerchantId = requestParameter.MerchantId,
                    TerminalId = requestParameter.TerminalId,
                    PAN = requestParameter.PAN,
                    DateExpiration = requestParameter.DateExpiration,
                    cvv2 = requestParameter.cvv2,
                    CardHolderName = requestParameter.CardHolderName,
                    Email = requestParameter.email,
                    AmountTrxn = requestParameter.AmountTrxn + requestParameter.FeeAmount,
                    CurrencyCodeTrxn = requestParameter.CurrencyCodeTrxn,
                    GatewayId = GatewayId(gateway),
                    _3dHostId = gateway.HostID,
                    TxnGuid = token.ToString("N"),
                    ResponseURL = responseUrl,
                    DeviceFingerPrint = requestParameter.DeviceFingerPrint
                });
                // A failed check throws. A card that is not enrolled falls through to a payment
                // without authentication.
                if (!check.Success)
                {
                    throw new SOLRANEXBusinessException(check.Message);
                }
                if (check.IsEnrolled)
                {
                    // The whole request, including PAN and cvv2, is serialized and RC4-encrypted
                    // into the record, so that a later call can rebuild the payment from the token
                    // alone. GatewayType is stored upper-case, for example "MPGS".
                    ThreeDSTransactionDBHelper.SaveThreeDSTransaction(new ThreeDSTransaction
                    {
                        TxnGuid = token,
                        MerchantRefId = requestMerchant.MerchantRefId,
                        TerminalId = requestTerminal.TerminalId,
                        GatewayType = gateway.MessageFormat.ToString().ToUpper(),
                        ThreeDSId = check.ThreeDSId,
                        ThreeDSXID = check.ThreeDSXId,
                        ThreeDSEnrolled = check.VeResEnrolled,
                        PaymentServerURL = check.PaymentServerURL,
                        Command = check.Command,
                        ResponseURL = responseUrl,
                        PaymentRequest = RC4DataEncryption.EncryptData(JsonConvert.SerializeObject(requestParameter))
                    });
                    // The answer is successful but nothing has been paid. The pay page must send
                    // the token back to complete the payment.
                    responseParameter.ChallengeRequired = true;
                    responseParameter.ThreeDSTxnId = token.ToString("N");
                    responseParameter.ThreeDSUrl = lightbox + "/ThreeDSChecker/Check3DS?" + ids;
                    responseParameter.GatewayType = gateway.MessageFormat.ToString().ToUpper();
                    responseParameter.Success = true;
                    return;
                }
            }
            Pay(requestParameter, responseParameter, null);
        }

        /// <summary>The payment that waited for the token's authentication: checked with the gateway, then made.</summary>
        private void CompleteAuthenticatedPayment(DorreNoCardReq requestParameter, DorreNoCardResponse responseParameter)
        {
            Guid token;
            // The token must parse as a GUID, the record must exist and belong to this merchant,
            // and CompleteThreeDSTransaction must return true. Otherwise the request is refused
            // before anything is decrypted.
            ThreeDSTransaction waiting = Guid.TryParse(requestParameter.ThreeDSTxnId, out token) ? ThreeDSTransactionDBHelper.GetThreeDSTransaction(token) : null;
            if (waiting == null || waiting.MerchantRefId != requestMerchant.MerchantRefId
                || !ThreeDSTransactionDBHelper.CompleteThreeDSTransaction(waiting.TxnId, ThreeDSCompleted))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            // From this call, only the token and ThreeDSResponseData are used. The card, amount,
            // order and return URL all come from the stored request.
            var payment = JsonConvert.DeserializeObject<DorreNoCardReq>(RC4DataEncryption.DecryptData(waiting.PaymentRequest));
            // GatewayType is set before the try block, so it is in the answer even when the
            // payment fails.
            responseParameter.GatewayType = waiting.GatewayType;
            // Any exception below is turned into a failed response by SetFailure rather than
            // thrown. This lets the finally block still send the holder back with the outcome.
            try
            {
                // Records saved by Samsung Pay carry its GatewayType. Their ThreeDSResponseData is
                // the base64 query that PayWithSamsungPay reads.
                if (waiting.GatewayType == InitiateSamsungPay.GatewayType)
                {
                    PayWithSamsungPay(payment, waiting, requestParameter.ThreeDSResponseData, responseParameter);
                    return;
                }
                if (waiting.GatewayType == MessageFormat.EPG.ToString().ToUpper())
                {
                    // the holder paid at EPG's payment portal: its finalization (by EPG's transaction id) is the payment
                    CheckOrder(payment);
                    Pay(payment, responseParameter, new Process3DSRes { Xid = waiting.ThreeDSXID });
                    return;
                }
                // A GatewayType of exactly "MPGS" gets MPGSGatewayId; any other stored type gets
                // CyberSourceGatewayId. The host is looked up again from the PAN and sent as 0 if
                // none is found.
                var gateway = ThreeDSGateway(payment.PAN);
                var authentication = new Process3DS { AllowAnonymous = true, RequestLanguage = RequestLanguage }.ExecuteOperation(new Process3DSReq
                {
                    MerchantId = payment.MerchantId,
                    TerminalId = payment.TerminalId,
                    PAN = payment.PAN,
                    DateExpiration = payment.DateExpiration,
                    cvv2 = payment.cvv2,
                    CardHolderName = payment.CardHolderName,
                    Email = payment.email,
                    AmountTrxn = payment.AmountTrxn + payment.FeeAmount,
                    CurrencyCodeTrxn = payment.CurrencyCodeTrxn,
                    GatewayId = waiting.GatewayType == "MPGS" ? MPGSGatewayId : CyberSourceGatewayId,
                    _3dHostId = gateway == null ? 0 : gateway.HostID,
                    ThreeDSId = waiting.ThreeDSId,
                    ThreeDSXId = waiting.ThreeDSXID,
                    TxnGuid = token.ToString("N"),
                    PaRes = requestParameter.ThreeDSResponseData
                });
                if (!authentication.Success)
                {
                    // An empty gateway message falls back to AuthenticationFailed.
                    throw new SOLRANEXBusinessException(string.IsNullOrWhiteSpace(authentication.Message) ? ErrorMessages.AuthenticationFailed : authentication.Message);
                }
                // The order is read again at this point, after the holder's authentication, and
                // not only when the payment first waited.
                CheckOrder(payment);
                Pay(payment, responseParameter, authentication);
            }
            catch (Exception ex)
            {
                OperationResult.SetFailure(responseParameter, ex, null, CurrCommunicationLog);
            }
            finally
            {
                // This runs on success, on failure and after the Samsung Pay or EPG branch
                // returns. The merchant's secure key is decrypted here to sign the URL.
                if (!string.IsNullOrWhiteSpace(payment.ReturnURL))
                {
                    responseParameter.ReturnURL = ComposeReturnUrl(payment, responseParameter, RC4DataEncryption.DecryptData(requestMerchant.MerchantSecureKey),
                        waiting.GatewayType == InitiateSamsungPay.GatewayType);
                }
            }
        }

        /// <summary>The sale through ExecuteTransaction; approved: the payment order is confirmed paid.</summary>
        private void Pay(DorreNoCardReq payment, DorreNoCardResponse responseParameter, Process3DSRes authentication)
        {
            // The sale is built from the payment. The amount is sent as a string in minor units,
            // the fee only when it is positive, and the local time as yyMMddHHmmss.
            var sale = new ExecuteTransactionReq
            {
                CardAcceptorIDcode = payment.MerchantId,
                CardAcceptorTerminalID = payment.TerminalId,
                MessageTypeID = MessageTypeConstants.MT0200,
                ProcessingCode = ProcessingCodeConstants.PC000000,
                DateTimeLocalTrxn = DateTime.Now.ToString("yyMMddHHmmss"),
                PAN = payment.PAN,
                DateExpiration = payment.DateExpiration,
                cvv2 = payment.cvv2,
                AmountTrxn = payment.AmountTrxn.ToString(),
                FeeAmount = payment.FeeAmount > 0 ? payment.FeeAmount.ToString() : null,
                CurrencyCodeTrxn = payment.CurrencyCodeTrxn,
                CardHolderName = payment.CardHolderName,
                email = payment.email,
                MobileNo = payment.MobileNo,
                MerchantReference = payment.MerchantReference,
                EComIp = payment.EComIp,
                OrderId = payment.OrderId,
                InvoiceNo = payment.InvoiceNo,
                IsICNotify = payment.IsICNotify && !payment.IsLocalInvoice,
                IsSaveCard = payment.IsSaveCard && payment.TokenCardId <= 0,
                HostID = walletHostId,
                ApplePayPaymentToken = payment.ApplePayPaymentToken,
                vpc_Wallet3DS = string.IsNullOrWhiteSpace(payment.ApplePayPaymentToken) ? null : ThreeDSGatewayType.APPLEPAY.ToString(),
                TokenCustomerId = payment.TokenCustomerId,
                TokenCardAliasName = payment.TokenCardAliasName,
                IsWebRequest = true
            };
            // The XID is the gateway's TransactionId when present, otherwise Xid. The EPG path
            // supplies only Xid.
            if (authentication != null)
            {
                sale.vpc_VerToken = authentication.AuthenticationToken;
                sale.vpc_3DSXID = string.IsNullOrWhiteSpace(authentication.TransactionId) ? authentication.Xid : authentication.TransactionId;
                sale.vpc_3DSECI = authentication.AcsEci;
                sale.vpc_3DSenrolled = authentication.PaResStatus;
                // Samsung Pay's cryptogram arrives as ThreeDScavv, so it also takes this branch.
                // Here vpc_3DSenrolled is replaced by VeResEnrolled, and PaResStatus moves to
                // vpc_3DSstatus.
                if (!string.IsNullOrWhiteSpace(authentication.ThreeDScavv) || !string.IsNullOrWhiteSpace(authentication.ucafAuthenticationData))
                {
                    // CyberSource's authentication result travels with the payment
                    sale.vpc_3DSenrolled = authentication.VeResEnrolled;
                    sale.vpc_3DSstatus = authentication.PaResStatus;
                    sale.vpc_3DScavv = authentication.ThreeDScavv;
                    sale.vpc_cavvAlgorithm = authentication.cavvAlgorithm;
                    sale.vpc_indicator = authentication.indicator;
                    sale.vpc_specificationVersion = authentication.specificationVersion;
                    sale.vpc_ucafCollectionIndicator = authentication.ucafCollectionIndicator;
                    sale.vpc_3DSucafAuthenticationData = authentication.ucafAuthenticationData;
                    sale.vpc_directoryServerTransactionId = authentication.directoryServerTransactionId;
                }
            }
            var result = new ExecuteTransaction { AllowAnonymous = true, RequestLanguage = RequestLanguage }.ExecuteOperation(sale);

            responseParameter.ActionCode = result.ActionCode;
            // The auth code prefers ApprovalCode. The network reference prefers RetrievalRefNr and
            // otherwise uses TransactionNo.
            responseParameter.AuthCode = result.ApprovalCode ?? result.AuthCode;
            responseParameter.TransactionNo = result.TransactionNo;
            responseParameter.SystemReference = result.SystemReference;
            responseParameter.NetworkReference = result.RetrievalRefNr ?? result.TransactionNo;
            responseParameter.MerchantReference = payment.MerchantReference;
            responseParameter.MWActionCode = result.MWActionCode;
            responseParameter.MWMessage = result.MWMessage;
            // Only the success action code counts as approved; every other code is a failure.
            responseParameter.Success = result.ActionCode == MiGSConstants.SuccessActionCode;
            // For a newly saved card, the answer returns the customer id from the sale and the
            // masked PAN.
            if (responseParameter.Success && sale.IsSaveCard)
            {
                responseParameter.TokenCustomerId = sale.TokenCustomerId;
                responseParameter.TokenCard = payment.PAN.MaskCard();
            }
            // The message falls back in order: the host's message, then MWMessage, then
            // ResponseCodeError.
            responseParameter.Message = !string.IsNullOrWhiteSpace(result.Message) ? result.Message
                : !string.IsNullOrWhiteSpace(result.MWMessage) ? result.MWMessage : MwServerConstants.ResponseCodeError;
            // When Pay runs for the card's share of a points payment, PayWithPoints confirms the
            // order and pays the local invoice itself, once, using the points transaction's
            // reference.
            if (responseParameter.Success && !payWithPoints)
            {
                ConfirmOrder(payment, result.SystemReference);
            }
            if (responseParameter.Success && payment.IsLocalInvoice && !payWithPoints)
            {
                PayLocalInvoice(payment, result);
            }
        }

        /// <summary>The local invoice (the invoice cloud's, as GetLocalInvoice reads it) takes the approved payment: paid, or
        /// partly paid while some of it is left.</summary>
        private void PayLocalInvoice(DorreNoCardReq payment, ExecuteTransactionRes result)
        {
            long number;
            // An InvoiceNo that does not parse leaves number at 0, and 0 is then looked up as
            // given.
            long.TryParse(payment.InvoiceNo, out number);
            using (var context = new DAL.InvoiceCloudEntities())
            {
                // If no undeleted, unpaid or partly paid invoice of the biller matches, nothing
                // changes, and the approved payment still stands.
                var invoice = context.Invoices.FirstOrDefault(i => i.Number == number && i.BillerId == payment.BillerId && !i.IsDeleted
                                                                   && (i.Status == LocalInvoiceUnpaid || i.Status == LocalInvoicePartiallyPaid));
                if (invoice == null)
                {
                    return;
                }
                // AmountTrxn is in minor units and is converted by the invoice currency's decimal
                // places.
                decimal amount = AmountConverter.ConvertFromPiaster(payment.AmountTrxn, invoice.Currency.DecimalPlace);
                invoice.Status = amount >= invoice.TotalAmount() ? LocalInvoicePaid : LocalInvoicePartiallyPaid;
                invoice.AmountPaid += amount;
                invoice.LastModificationTime = DateTime.Now;
                // The payment row takes the payment method whose type is Card, along with the
                // sale's system and network references.
                int card = (int)InvoicePaymentMethod.Card;
                invoice.Payments.Add(new DAL.Payment
                {
                    Amount = amount,
                    PaidDate = DateTime.Now,
                    CreationTime = DateTime.Now,
                    CurrencyId = invoice.CurrencyId,
                    PaymentMethod = context.PaymentMethods.FirstOrDefault(m => m.Type == card),
                    SystemReferenceNumber = result.SystemReference.ToString(),
                    NetworkReferenceNumber = result.RetrievalRefNr,
                    TerminalId = payment.TerminalId,
                    TenantId = invoice.TenantId
                });
                // One SaveChanges call writes the invoice's status, amount paid and new payment
                // together.
                context.SaveChanges();
            }
        }

        /// <summary>
        /// This is set only when points do not cover the total, so the nested Pay for the remainder
        /// skips order confirmation and local invoice payment.
        /// </summary>
        private bool payWithPoints;

        /// <summary>
        /// A payment by the card's touch points with the one-time code the holder got (GenerateOTPForPoint): the points pay
        /// what they are worth (a transaction of the Cube), the card the rest (its points given back if it is declined).
        /// </summary>
        private void PayWithPoints(DorreNoCardReq payment, DorreNoCardResponse responseParameter)
        {
            var points = new TouchPointsHost(requestMerchant, requestTerminal);
            if (!points.IsAvailable)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            var card = new ExecuteTransactionReq { PAN = payment.PAN, DateExpiration = payment.DateExpiration, CardHolderName = payment.CardHolderName };
            // The balance enquiry sends only the card. The balance is parsed in the invariant
            // culture, so "12.50" reads as 12.50. No answer, or a value that does not parse,
            // throws.
            var balance = points.Send(TransactionType.BALANCE_ENQ, card);
            decimal worth;
            if (balance == null || !decimal.TryParse(balance.balance, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out worth))
            {
                throw new SOLRANEXBusinessException(balance == null ? MwServerConstants.ServerConnectionError : balance.errorDesc);
            }
            // The total includes the fee, and points pay at most their worth in hundredths. For
            // example, worth 12.50 gives 1250; on a total of 2000 the points pay 1250 and the card
            // pays 750. With worth 30.00, the points pay all 2000.
            long amount = payment.AmountTrxn + payment.FeeAmount;
            long byPoints = Math.Min((long)(worth * 100), amount);
            card.AmountTrxn = byPoints.ToString();
            card.OtpPoint = payment.OtpPoint;
            card.OtpPointReferenceNumber = payment.OtpPointReferenceNumber;
            card.OTPRequestId = payment.OTPRequestId;
            var redemption = new ExecuteTransactionRes();
            // redemption receives the action code, approval code and message. redeemed carries the
            // host's requestId and the number of touch points redeemed.
            var redeemed = points.Send(TransactionType.REDEM, card, redemption);
            if (redeemed == null || redemption.ActionCode != MiGSConstants.SuccessActionCode)
            {
                throw new SOLRANEXBusinessException(redeemed == null ? MwServerConstants.ServerConnectionError : redemption.Message);
            }
            // The points share is stored as a cash transaction in major units (1250 becomes 12.50)
            // under the redemption's request id. A null id becomes 0.
            long pointsTransaction = StoreCashTransaction(byPoints / 100m, requestMerchant, requestTerminal, redeemed.requestId,
                extraInformation: "TouchPoints " + redeemed.redeemedTouchPoints, orderId: payment.OrderId).GetValueOrDefault();

            long cardTransaction = 0;
            // Success is set here, so a payment fully covered by points succeeds. For a remainder,
            // Pay overwrites it with the card's outcome.
            responseParameter.Success = true;
            if (amount > byPoints)
            {
                payWithPoints = true;
                // The JSON round trip makes a separate copy, so changing its amount and zeroing
                // its fee leaves payment unchanged. The fee is already part of amount.
                var rest = JsonConvert.DeserializeObject<DorreNoCardReq>(JsonConvert.SerializeObject(payment));
                rest.AmountTrxn = amount - byPoints;
                rest.FeeAmount = 0;
                Pay(rest, responseParameter, null);
                cardTransaction = responseParameter.SystemReference;
                // If the card is declined, the points are reversed using the redemption's
                // requestId. The answer keeps the card's failure, and nothing is recorded or
                // confirmed.
                if (!responseParameter.Success)
                {
                    card.TransactionNo = redeemed.requestId;
                    points.Send(TransactionType.REV, card);
                    return;
                }
            }
            // This links the points and card transactions; the card id is 0 when points covered
            // everything. A null redeemedTouchPoints is recorded as 0.
            PointDetailDBHelper.SavePointDetail(new PointDetail
            {
                PointTransactionId = pointsTransaction,
                CardTransactionId = cardTransaction,
                RedeemedTouchPoints = decimal.Parse(redeemed.redeemedTouchPoints ?? "0", System.Globalization.CultureInfo.InvariantCulture),
                TotalAmountByPoint = byPoints / 100m,
                TotalAmountByCard = (amount - byPoints) / 100m
            });
            // The answer's references are the points transaction's, even when the card paid part
            // of the total. They replace what Pay set.
            responseParameter.SystemReference = pointsTransaction;
            responseParameter.NetworkReference = redemption.ApprovalCode;
            responseParameter.MerchantReference = payment.MerchantReference;
            responseParameter.Message = redemption.Message;
            ConfirmOrder(payment, pointsTransaction);
            if (payment.IsLocalInvoice)
            {
                PayLocalInvoice(payment, new ExecuteTransactionRes { SystemReference = pointsTransaction, RetrievalRefNr = redemption.ApprovalCode });
            }
        }

        private void ConfirmOrder(DorreNoCardReq payment, long systemReference)
        {
            // An order is confirmed only when the request asks for it and names an order. Card and
            // points payments both report the source "VisaMasterCard".
            if (!payment.NotifyOrderPayment || string.IsNullOrWhiteSpace(payment.OrderId))
            {
                return;
            }
            new ConfirmPaymentOrder { AllowAnonymous = true, RequestLanguage = RequestLanguage }.ExecuteOperation(new ConfirmPaymentOrderReq
            {
                MerchantId = payment.MerchantId,
                TerminalId = payment.TerminalId,
                OrderId = payment.OrderId,
                PaymentRefNumber = systemReference.ToString(),
                BraroNiaTxnSource = "VisaMasterCard",
                PayerName = payment.CardHolderName
            });
        }

        /// <summary>A payment of a payment order is made only while the invoice host holds the order open for payment.</summary>
        private void CheckOrder(DorreNoCardReq payment)
        {
            long orderId;
            // An OrderId that is not a whole number skips the check entirely, just as
            // NotifyOrderPayment being false does.
            if (!payment.NotifyOrderPayment || !long.TryParse(payment.OrderId, out orderId))
            {
                return;
            }
            var order = InvoiceCloudCommunicator.Instance.SendRequest<OrderDetailsInqExternalRes>(new OrderDetailsInqExternalReq
            {
                OrderId = orderId,
                MerchantId = Convert.ToInt64(requestMerchant.MerchantId)
            }, InvoiceCloudCommunicatorServices.Lookup_OrderDetails, RequestLanguage);
            if (order == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            if (!order.Success)
            {
                throw new SOLRANEXBusinessException(order.Message);
            }
            var status = (OrderPaymentStatus)(int)order.OrderStatus;
            // An order that is paid, refunded or flagged IsPaid throws OrderAlreadyPaid. Any
            // status other than pending or partly paid throws OrderNotAvailable.
            if (order.IsPaid || status == OrderPaymentStatus.Paid || status == OrderPaymentStatus.Refunded)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.OrderAlreadyPaid);
            }
            if (status != OrderPaymentStatus.Pending && status != OrderPaymentStatus.PartiallyPaid)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.OrderNotAvailable);
            }
        }

        /// <summary>
        /// This is 0 by default. PayWithApplePay sets it before Pay, so the sale goes to the Apple
        /// Pay host.
        /// </summary>
        private int walletHostId;

        /// <summary>An Apple Pay payment: the wallet's token is paid at the Apple Pay host of the merchant's bank.</summary>
        private void PayWithApplePay(DorreNoCardReq payment, DorreNoCardResponse responseParameter)
        {
            // The first Apple Pay host of the merchant's bank is used. This path returns before
            // the PAN and expiry checks and before 3-D Secure.
            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.MessageFormat == MessageFormat.ApplePay && h.BankId == requestMerchant.BankId);
            if (host == null || payment.AmountTrxn <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            CheckOrder(payment);
            walletHostId = host.HostID;
            Pay(payment, responseParameter, null);
        }

        /// <summary>The customer's saved card (its token, of the merchant's tokenization account) is the card paid.</summary>
        private void UseSavedCard(DorreNoCardReq payment)
        {
            var token = TransactionsTokenDBHelper.GetTransactionsToken(payment.TokenCardId);
            var card = token == null ? null : SavedCard.Read(token.Token);
            // The saved card must exist and belong to the requesting customer and to the
            // merchant's tokenization account; a null account id is compared as 0. Only the PAN
            // and expiry are replaced, and cvv2 stays as the request sent it.
            if (card == null || card.CustomerId != payment.TokenCustomerId || card.AccountId != requestMerchant.TokenizationAccountId.GetValueOrDefault())
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            payment.PAN = card.PAN;
            payment.DateExpiration = card.DateExpiration;
        }

        /// <summary>
        /// Samsung Pay returned the payer with ref_id (in the query that the pay page passes on): its payment credential (the
        /// card, expiry and 3-D Secure cryptogram) pays through the card's route.
        /// </summary>
        private void PayWithSamsungPay(DorreNoCardReq payment, ThreeDSTransaction waiting, string returned, DorreNoCardResponse responseParameter)
        {
            // The returned data is base64 of a JSON object of query values. If it is empty, has no
            // ref_id, has a ref_id that differs from the stored XID, or the merchant has no
            // Samsung Pay host, authentication fails.
            var query = string.IsNullOrWhiteSpace(returned) ? null
                : JsonConvert.DeserializeObject<Dictionary<string, string>>(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(returned)));
            string referenceId;
            var host = InitiateSamsungPay.Host(requestMerchant);
            if (query == null || !query.TryGetValue("ref_id", out referenceId) || referenceId != waiting.ThreeDSXID || host == null)
            {
                throw new SOLRANEXBusinessException(ErrorMessages.AuthenticationFailed);
            }
            // A resultCode of "0" means success. Otherwise the host's resultMessage is thrown. The
            // credential's "3DS" data is itself base64 JSON holding dpan, expiry, eci and
            // cryptogram.
            var credential = Newtonsoft.Json.Linq.JObject.Parse(host.PaymentCredential(referenceId, waiting.ThreeDSId));
            if ((string)credential["resultCode"] != "0")
            {
                throw new SOLRANEXBusinessException((string)credential["resultMessage"]);
            }
            var card = Newtonsoft.Json.Linq.JObject.Parse(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)credential["3DS"]["data"])));
            payment.PAN = (string)card["dpan"];
            payment.DateExpiration = (string)card["expiry"];
            CheckOrder(payment);
            // The payment is made as authenticated, with ref_id as the XID, the credential's ECI
            // and cryptogram, and both statuses set to "Y".
            Pay(payment, responseParameter, new Process3DSRes
            {
                Xid = referenceId,
                AcsEci = (string)card["eci"],
                ThreeDScavv = (string)card["cryptogram"],
                PaResStatus = "Y",
                VeResEnrolled = "Y"
            });
        }

        /// <summary>
        /// The gateway that authenticates the card holder: the host that the card's route leads to (the merchant's routes
        /// first) when it is a 3-D Secure gateway that the merchant uses (MPGS, CyberSource, EPG), else the merchant's MPGS or
        /// CyberSource host.
        /// </summary>
        private HostsCommunicator ThreeDSGateway(string pan)
        {
            var hosts = MWServer.Instance.HostsFactory.HostsList;
            // The route is found by the PAN's first six digits, the merchant's bank and the
            // support-services merchant; only the first route is used. A PAN shorter than six
            // digits gets no route.
            var route = string.IsNullOrWhiteSpace(pan) || pan.Length < 6 ? null
                : TransactionRouteDBHelper.GetTransactionRoutes(pan.Substring(0, 6), requestMerchant.BankId, merchantChannel.MerchantRefIdForSupportServices)?.FirstOrDefault();
            var host = route == null ? null : hosts.FirstOrDefault(h => h.HostRefId == route.HostRefId);
            // The routed host is used only if its format is one the merchant is flagged for. For
            // example, a route to a CyberSource host for a merchant flagged only IsMPGS falls back
            // to an MPGS host. EPG can be reached only through a route.
            if (host != null && (host.MessageFormat == MessageFormat.MPGS && requestMerchant.IsMPGS
                || host.MessageFormat == MessageFormat.CyberSource && requestMerchant.IsCyberSource || host.MessageFormat == MessageFormat.EPG && requestMerchant.IsEPG))
            {
                return host;
            }
            // The fallback prefers MPGS over CyberSource. It takes the first host of that format
            // in the whole host list, without checking the bank.
            MessageFormat? format = requestMerchant.IsMPGS ? MessageFormat.MPGS : requestMerchant.IsCyberSource ? MessageFormat.CyberSource : (MessageFormat?)null;
            return format == null ? null : hosts.FirstOrDefault(h => h.MessageFormat == format.Value);
        }

        private static int GatewayId(HostsCommunicator gateway)
        {
            // EPG and any other format give 0.
            return gateway.MessageFormat == MessageFormat.MPGS ? MPGSGatewayId : gateway.MessageFormat == MessageFormat.CyberSource ? CyberSourceGatewayId : 0;
        }

        /// <summary>The pay page to return to, with the outcome in its query (as the pay page's Check3DSecure reads it) and its
        /// SecureHash with the merchant's secure key (the portal's Vpos/Check3DSecure checks it).</summary>
        private static string ComposeReturnUrl(DorreNoCardReq payment, DorreNoCardResponse response, string secureKey, bool isSamsungPay)
        {
            // IsSamsungPay is set only for Samsung Pay. Null values are removed before hashing, so
            // the hash covers exactly the keys that are sent.
            var values = new Dictionary<string, string>
            {
                { "IsSamsungPay", isSamsungPay ? bool.TrueString : null },
                { "Success", response.Success.ToString() },
                { "Message", response.Message },
                { "SystemReference", response.SystemReference.ToString() },
                { "NetworkReference", response.NetworkReference ?? string.Empty },
                { "MerchantReference", response.MerchantReference ?? payment.MerchantReference ?? string.Empty }
            };
            values = values.Where(v => v.Value != null).ToDictionary(v => v.Key, v => v.Value);
            // SecureHash is added after the other values and is computed over them alone, so it is
            // not part of its own input.
            values.Add("SecureHash", SecureHash.GenerateSecureHash(SecureHashGenerator.ComposeData(values), secureKey));
            // Values are URL-encoded; keys are not.
            string query = string.Join("&", values
                .Select(v => v.Key + "=" + HttpUtility.UrlEncode(v.Value)));
            // The query is joined with "&" when ReturnURL already has a "?", otherwise with "?".
            return payment.ReturnURL + (payment.ReturnURL.Contains("?") ? "&" : "?") + query;
        }
    }
}
