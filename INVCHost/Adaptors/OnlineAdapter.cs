/*
 * Inquire and Notify follow the same path. Each checks the request, finds the service on
 * SelectedBiller, and builds an external request. It then copies mapped fields into that request,
 * signs it with a hash keyed by BillerConfiguration.SecretKey, and logs the encrypted request
 * under CommunicationLogId. After that it sends the request through BillerCommunicator, logs the
 * encrypted response and turns any failure status into an InvoiceCloudException. Inquire also
 * turns the external reply into a paged invoice list. Notify returns an empty response once the
 * external side accepts the payment.
 */
using INVCHost.Communicator;
using INVCHost.Common;
using INVCHost.Manager;
using INVCHost.Messages;
using INVCHost.Messages.External;
using Resources;
using Newtonsoft.Json;
using SOLRANEX.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;

namespace INVCHost.Adaptors
{
    public class OnlineAdapter : BaseAdapter
    {
        public OnlineAdapter(AdapterType adapterType) : base(adapterType)
        {

        }

        /// <summary>
        /// The external reply can carry a list of invoices or a single amount, and both are
        /// returned as InvoiceData entries. TotalCount always counts the unpaged total, not just
        /// the page returned.
        /// </summary>
        public override AdapterInquireRes Inquire(AdapterInquireReq request)
        {
            AdapterInquireRes adapterInquireRes = new AdapterInquireRes();

            // This check must come before the field loop, which would otherwise throw a
            // NullReferenceException when it walks a null list.
            if (request.Fields == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.FIELDS_VALIDATION);
            }

            // The service is matched by its internal Id, but the external request carries its
            // ExternalServiceId.
            var selectedService = SelectedBiller.Services.FirstOrDefault(s => s.Id == request.ServiceId);

            if (selectedService == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.INVALID_SERVICE);
            }

            // Construct External FetchInvoice Request
            var fetchInvoiceExternalReq = new FetchInvoiceExternalReq()
            {
                PS_BillerId = SelectedBiller.Id,
                PS_ServiceId = Convert.ToInt64(selectedService.ExternalServiceId),
                PS_TxnDateTime = DateTime.Now.ToString("yyMMddHHmmss"),
                PS_TerminalId = Convert.ToDecimal(request.TerminalId)
            };

            // Each field runs its own ServiceFields query. Fields with no mapping, or mapped to a
            // name other than the two below, are dropped. If two fields map to the same name, the
            // later one wins.
            foreach (var field in request.Fields)
            {
                var requestFieldMap = DbContext.ServiceFields.FirstOrDefault(f =>
                    f.ServiceId == request.ServiceId && f.FieldId == field.Id);

                if (requestFieldMap != null && !string.IsNullOrWhiteSpace(requestFieldMap.ExternalServiceField))
                {
                    // The match is an exact, case-sensitive comparison with the enum member name,
                    // so a stored mapping must spell it exactly that way.
                    if (requestFieldMap.ExternalServiceField == ExternalFieldsEnum.PS_InvoiceNo.ToString())
                        fetchInvoiceExternalReq.PS_InvoiceNo = field.Value;
                    else if (requestFieldMap.ExternalServiceField == ExternalFieldsEnum.PS_AccountNo.ToString())
                        fetchInvoiceExternalReq.PS_AccountNo = field.Value;
                }
            }

            // Only the timestamp, biller id and invoice number go into the hash; account number,
            // service and terminal are not covered. The same PS_TxnDateTime string is both sent
            // and hashed. It has twelve digits: two each for year, month, day, 24-hour hour,
            // minute and second, in local time.
            fetchInvoiceExternalReq.PS_hmac = GenerateExRequestSecureHash(
               fetchInvoiceExternalReq.PS_TxnDateTime,
               fetchInvoiceExternalReq.PS_BillerId.ToString(),
               fetchInvoiceExternalReq.PS_InvoiceNo,
               BillerConfiguration.SecretKey);

            // Send Request to External API
            var extReq = JsonConvert.SerializeObject(fetchInvoiceExternalReq);

            // The request is stored encrypted in the external-request slot of the log entry with
            // this CommunicationLogId. All other slots are left null or zero, and the returned
            // value is ignored.
            LogManager.LogCommunicationMessageAsync(
            null,
            null,
            RC5DataEncryption.EncryptData(extReq),
            null,
            0,
            0,
            0,
            0,
            0,
            0,
            null,
            CommunicationLogId);

            // The call is synchronous and goes to the biller's InquiryApi endpoint.
            var fetchInvoiceExternalRes = BillerCommunicator.Instance.Send<FetchInvoiceExternalReq, FetchInvoiceExternalRes>(fetchInvoiceExternalReq, BillerConfiguration.InquiryApi);

            // Serialization runs before the null check, so a missing reply is logged as the JSON
            // text "null".
            var extRes = JsonConvert.SerializeObject(fetchInvoiceExternalRes);
            LogManager.LogCommunicationMessageAsync(
                 null,
                 null,
                 null,
                 RC5DataEncryption.EncryptData(extRes),
                 0,
                 0,
                 0,
                 0,
                 0,
                 0,
                 null,
                 CommunicationLogId);

            // Nothing is validated until both log entries are written, so failed exchanges are
            // still recorded.
            if (fetchInvoiceExternalRes == null)
            {
                throw new InvoiceCloudException(ErrorMessages.RequestError);
            }

            // Any nonzero StatusCode counts as failure. The external message text becomes the
            // exception message.
            if (fetchInvoiceExternalRes.StatusCode != 0)
            {
                throw new InvoiceCloudException(fetchInvoiceExternalRes.Message);
            }

            // AccountName is set even when no invoices come back.
            adapterInquireRes.AccountName = fetchInvoiceExternalRes.Account_Name;
            adapterInquireRes.Invoices = new List<InvoiceData>();

            // The list form takes priority. The single-amount form is used only when the list is
            // null or empty.
            if (fetchInvoiceExternalRes.Invoices != null && fetchInvoiceExternalRes.Invoices.Any())
            {
                var invoicesResponse = fetchInvoiceExternalRes.Invoices.ConvertAll(i => new InvoiceData
                {
                    Amount = i.Amount,
                    Currency = i.Currency,
                    InvoiceNo = i.InvoiceNo,
                });

                // Paging is done here on the full list. With 25 invoices and PageSize 10, page 2
                // skips 10 and returns items 11 to 20, and page 3 returns the last 5. A
                // CurrentPage of 0 gives a negative skip, which LINQ treats as 0, so the first
                // page comes back.
                adapterInquireRes.TotalCount = invoicesResponse.Count;
                adapterInquireRes.Invoices.AddRange(invoicesResponse.Skip((request.CurrentPage - 1) * request.PageSize).Take(request.PageSize));
            }
            else if (fetchInvoiceExternalRes.Amount > 0)
            {
                // The reply has no invoice number in this form, so the number sent in the request
                // is echoed back. If Amount is zero or negative, no invoice is added and
                // TotalCount is left as it was.
                adapterInquireRes.Invoices.Add(new InvoiceData
                {
                    InvoiceNo = fetchInvoiceExternalReq.PS_InvoiceNo,
                    Amount = fetchInvoiceExternalRes.Amount,
                    Currency = fetchInvoiceExternalRes.Currency,
                    AllowPartialPayment = fetchInvoiceExternalRes.AllowPartialPayment
                });
                // A single-amount reply always counts as exactly one invoice.
                adapterInquireRes.TotalCount = 1;
            }

            return adapterInquireRes;
        }

        /// <summary>
        /// Payment details from the request are passed to the biller's NotifyApi. Success is only
        /// confirmed by a null-free reply with StatusCode 0.
        /// </summary>
        public override AdapterNotifyRes Notify(AdapterNotifyReq request)
        {
            AdapterNotifyRes adapterNotifyRes = new AdapterNotifyRes();

            if (request.Fields == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.FIELDS_VALIDATION);
            }

            var selectedService = SelectedBiller.Services.FirstOrDefault(s => s.Id == request.ServiceId);

            if (selectedService == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.INVALID_SERVICE);
            }

            // PaymentMethod goes out as its numeric enum value, and BraroNiaRefNo goes out as its
            // string form.
            var invoiceServiceExternalReq = new InvoiceNotifyServiceExternalReq()
            {
                PS_BillerId = SelectedBiller.Id,
                PS_ServiceId = Convert.ToInt64(selectedService.ExternalServiceId),
                PS_TerminalId = Convert.ToDecimal(request.TerminalId),
                PS_Amount = request.Amount,
                PS_Currency = request.Currency,
                PS_TransactionRefNo = request.TransactionRefNo,
                PS_StatusCode = request.StatusCode,
                PS_TxnDateTime = DateTime.Now.ToString("yyMMddHHmmss"),
                PS_PaymentMethod = (int)request.PaymentMethod,
                PS_BraroNiaRefNo = request.BraroNiaRefNo.ToString()
            };

            foreach (var field in request.Fields)
            {
                var requestFieldMap = DbContext.ServiceFields.FirstOrDefault(f =>
                    f.ServiceId == request.ServiceId && f.FieldId == field.Id);

                if (requestFieldMap != null && !string.IsNullOrWhiteSpace(requestFieldMap.ExternalServiceField))
                {
                    if (requestFieldMap.ExternalServiceField == ExternalFieldsEnum.PS_InvoiceNo.ToString())
                        invoiceServiceExternalReq.PS_InvoiceNo = field.Value;
                    else if (requestFieldMap.ExternalServiceField == ExternalFieldsEnum.PS_AccountNo.ToString())
                        invoiceServiceExternalReq.PS_AccountNo = field.Value;
                }
            }

            // Amount, currency, transaction reference and status code are not part of the hash;
            // only timestamp, biller id and invoice number are.
            invoiceServiceExternalReq.PS_hmac = GenerateExRequestSecureHash(
               invoiceServiceExternalReq.PS_TxnDateTime,
               invoiceServiceExternalReq.PS_BillerId.ToString(),
               invoiceServiceExternalReq.PS_InvoiceNo,
               BillerConfiguration.SecretKey);

            // Send Request to External API
            var extReq = JsonConvert.SerializeObject(invoiceServiceExternalReq);

            LogManager.LogCommunicationMessageAsync(
            null,
            null,
            RC5DataEncryption.EncryptData(extReq),
            null,
            0,
            0,
            0,
            0,
            0,
            0,
            null,
            CommunicationLogId);

            // This send is synchronous to NotifyApi, and the reply is logged the same way as in
            // Inquire.
            var invoiceServiceExternalRes = BillerCommunicator.Instance.Send<InvoiceNotifyServiceExternalReq, InvoiceNotifyServiceExternalRes>(invoiceServiceExternalReq, BillerConfiguration.NotifyApi);

            var extRes = JsonConvert.SerializeObject(invoiceServiceExternalRes);
            LogManager.LogCommunicationMessageAsync(
                 null,
                 null,
                 null,
                 RC5DataEncryption.EncryptData(extRes),
                 0,
                 0,
                 0,
                 0,
                 0,
                 0,
                 null,
                 CommunicationLogId);

            if (invoiceServiceExternalRes == null)
            {
                throw new InvoiceCloudException(ErrorMessages.RequestError);
            }
            // A nonzero StatusCode rejects the notification, and the external message is raised as
            // the exception.
            if (invoiceServiceExternalRes.StatusCode != 0)
            {
                throw new InvoiceCloudException(invoiceServiceExternalRes.Message);
            }


            // The response is returned just as it was created. Reaching this line only means no
            // exception was thrown.
            return adapterNotifyRes;
        }

        /// <summary>
        /// The three named values are put into a dictionary, composed into one string by
        /// ComposeData, and hashed with the secret key. Callers pass the invoice number as it
        /// stands, even when no field was mapped to it.
        /// </summary>
        private string GenerateExRequestSecureHash(string txnDateTime, string billerId, string invoiceNo, string secretKey)
        {
            return SecureHash.GenerateSecureHash(new Dictionary<string, string>
            {
                {INVConstants.PS_TxnDateTime, txnDateTime},
                {INVConstants.PS_BillerId, billerId },
                {INVConstants.PS_InvoiceNo, invoiceNo }
            }.ComposeData(),
                secretKey);
        }
    }
}
