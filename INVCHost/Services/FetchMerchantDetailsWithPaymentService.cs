/*
 * Asks the Cube communicator for a merchant's details, signed with a hash of the terminal and
 * merchant ids, then settles which payment method the response advertises. A method named in the
 * request is checked against what the merchant supports and echoed back; otherwise it is derived
 * from the returned flags. A failed remote call or an unsupported requested method is thrown as
 * InvoiceCloudException. On success the merchant name, public key and bank logo are copied and
 * Success is set.
 */
using System;
using System.Collections.Generic;
using INVCHost.Messages;
using INVCHost.Communicator.Messages;
using INVCHost.Communicator;
using INVCHost.Common;
using Common.Constants;
using SOLRANEX.Security;

namespace INVCHost.Services
{
    public class FetchMerchantDetailsWithPaymentService : ServiceBase<FetchMerchantDetailsWithPaymentReq, FetchMerchantDetailsWithPaymentRes>
    {
        protected override void Execute(FetchMerchantDetailsWithPaymentReq request, FetchMerchantDetailsWithPaymentRes response)
        {
            var strSecureHash = GenerateRequestSecureHash(request.MerchantId, request.TerminalId);
            FetchMerchantDetailsRequest fetchDetailsRequest = new FetchMerchantDetailsRequest()
            {
                MerchantId = request.MerchantId,
                TerminalId = request.TerminalId,
                SecureHash = strSecureHash
            };
            // A null reply is treated as the remote service being unavailable; an unsuccessful
            // reply is thrown with the remote message text.
            var fetchDetailsRes = CubeCommunicator.Instance.FetchMerchantDetails(fetchDetailsRequest);
            if (fetchDetailsRes == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.Services_OutOfService);
            }

            if (!fetchDetailsRes.Success)
            {
                throw new InvoiceCloudException(fetchDetailsRes.Message);
            }

            if (request.PaymentMethod != null)
            {
                if (!fetchDetailsRes.IsTahweel && (request.PaymentMethod == InvoiceHostPaymentMethod.Tahweel || request.PaymentMethod == InvoiceHostPaymentMethod.TahweelOrCard)) // Exception Case
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.MerchantInvisibleToTWPaymentMethod);
                }
                // TahweelOrCard needs both capabilities, so it is tested by each of the two
                // conditions and fails if either one is missing.
                if (!fetchDetailsRes.IsCard && (request.PaymentMethod == InvoiceHostPaymentMethod.Card || request.PaymentMethod == InvoiceHostPaymentMethod.TahweelOrCard))
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.MerchantInvisibleToCardPaymentMethod);
                }
                response.PaymentMethod = (InvoiceHostPaymentMethod)request.PaymentMethod;
            }
            else if (fetchDetailsRes.IsTahweel && !string.IsNullOrEmpty(fetchDetailsRes.TerminalPublicKey) && fetchDetailsRes.IsCard)
            {
                response.PaymentMethod = InvoiceHostPaymentMethod.TahweelOrCard;
            }
            else if (fetchDetailsRes.IsTahweel)
            {
                response.PaymentMethod = InvoiceHostPaymentMethod.Tahweel;
            }
            else if (!string.IsNullOrEmpty(fetchDetailsRes.TerminalPublicKey) && fetchDetailsRes.IsCard)
            {
                response.PaymentMethod = InvoiceHostPaymentMethod.Card;
            }
            else
            {
                response.PaymentMethod = InvoiceHostPaymentMethod.None;
            }

            response.MerchantName = fetchDetailsRes.MerchantName;
            response.TerminalPublicKey = fetchDetailsRes.TerminalPublicKey;
                        
            response.MerchantBankLogo = fetchDetailsRes.MerchantBankLogo;
            
            response.Success = true;
            response.Message = string.Empty;
        }

        private string GenerateRequestSecureHash(Decimal merchantId, Int64 terminalId)
        {
            Dictionary<string, string> pairValues = new Dictionary<string, string>();
            pairValues.Add(MwServerConstants.CardAcceptorTerminalID, terminalId.ToString());
            // The merchant id is formatted with no decimal places, so 123456.00 is hashed as
            // "123456". The pairs are composed and hashed with the terminal secret key.
            pairValues.Add(MwServerConstants.CardAcceptorIDcode, merchantId.ToString("0"));
            return SecureHash.GenerateSecureHash(pairValues.ComposeData(), MwServerConstants.TerminalSecretKey);
        }
    }

}
