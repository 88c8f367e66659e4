/*
 * Records a payment notification for a biller found by merchant id and routes it by the biller's
 * first configuration. Online billers hand the request to an adapter, service billers get new paid
 * invoices created per account, and all other integration types pay an existing unpaid or partial
 * invoice. Execute stores the request, a new database context, the biller and its configuration in
 * fields that the helpers read, so the helpers only work after Execute has set them. Both local
 * paths build entities on that one context and persist with a single SaveChanges at the end, so a
 * throw before it saves nothing from that context. CreatePayment is shared by both local paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using INVCHost.Messages;
using INVCHost.Communicator.Messages;
using INVCHost.Communicator;
using DAL;
using Common.Constants;
using INVCHost.Common;
using Newtonsoft.Json;
using System.Web;
using INVCHost.Manager;
using INVCHost.Adaptors;
using INVCHost.Messages.External;
using SOLRANEX.Security;

namespace INVCHost.Services
{
    public class InvoiceNotifyService : ServiceBase<InvoiceNotifyReq, InvoiceNotifyRes>
    {
        /// <summary>
        /// Per-call state set by Execute and read by the helpers instead of being passed to them as
        /// arguments.
        /// </summary>
        private InvoiceNotifyReq _request;
        private InvoiceCloudEntities _context;
        private DAL.Biller _selectedBiller;
        private BillerConfiguration _billerConfiguration;

        protected override void Execute(InvoiceNotifyReq request, InvoiceNotifyRes response)
        {
            // A non-positive merchant id is reported as out of service, and a non-positive amount
            // as invalid, both before any database access.
            if (request.MerchantId <= 0)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.Services_OutOfService);
            }

            if (request.Amount <= 0)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidAmount);
            }

            _context = new DAL.InvoiceCloudEntities();
            _request = request;

            _selectedBiller = _context.Billers.FirstOrDefault(m => m.MerchantId == request.MerchantId);
            if (_selectedBiller == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.UnRegisteredBiller);
            }

            Int64 terminalId = 0;

            // A blank terminal id is logged as 0; a non-numeric one makes Convert.ToInt64 throw a
            // FormatException before logging.
            if (!String.IsNullOrWhiteSpace(request.TerminalId))
            {
                terminalId = Convert.ToInt64(request.TerminalId);
            }
            
            // Logging
            LogManager.LogCommunicationMessageAsync(null, null, null, null, 0, terminalId, request.MerchantId, 0, 0, 0, null, CommunicationLogId);

            // Only the first configuration drives routing; any IntegrationType other than Online
            // or Services falls through to offline payment.
            _billerConfiguration = _selectedBiller.BillerConfigurations.FirstOrDefault();
            if (_billerConfiguration == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.BillerConfigNotFound);
            }

            if (_billerConfiguration.IntegrationType == (int)IntegrationType.Online)
            {
                NotifyOnlineInvoice(response);
            }
            else if (_billerConfiguration.IntegrationType == (int)IntegrationType.Services)
            {
                PayServices(response);
            }
            else
            {
                PayOfflineInvoice(response);
            }

        }

        private void PayServices(InvoiceNotifyRes response)
        {
            // When services are listed, the total must equal the sum of their amounts: Amount 150
            // with services of 100 and 50 passes, while 100 and 40 throws. When Services is null
            // or empty, the check is skipped and FormatRequestAccounts uses ServiceId instead.
            if (_request.Services != null && _request.Services.Any() && _request.Amount != _request.Services.Sum(s => s.Amount))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidServicesAmount);
            }

            List<InvoiceRequestAcount> reqAccounts = FormatRequestAccounts();

            List<AccountPaymentDetails> accountPaymentDetails = new List<AccountPaymentDetails>();

            // No accounts means the request had neither a positive ServiceId nor any listed
            // services.
            if (reqAccounts.Count == 0)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.AccountIdServiceIdNotExist);
            }

            // The default currency is looked up once and shared by every invoice and payment built
            // below.
            Currency currency = _context.Currencies.FirstOrDefault(x => x.Name == INVConstants.DefaultCurrency);
            foreach (var reqAccount in reqAccounts)
            {
                Invoice invoice = CreateAccountInvoice(currency, reqAccount, accountPaymentDetails);
                // Each service appended "name | ", so the trailing separator is trimmed; "A | B |
                // " becomes "A | B " after Trim and TrimEnd('|').
                invoice.ExtraInformation = invoice.ExtraInformation.Trim().TrimEnd('|');
                invoice.ExtraInformationAr = invoice.ExtraInformationAr.Trim().TrimEnd('|');
                _context.Invoices.Add(invoice);
                // Only the first invoice's number becomes the response's reference and invoice
                // number; later invoices in the same call are not reported there.
                if (string.IsNullOrWhiteSpace(response.ReferenceNumber))
                {
                    response.ReferenceNumber = response.InvoiceNumber = invoice.Number.ToString();
                }
            }
            
            _context.SaveChanges();

            // The per-account payment details collected by CreateAccountInvoice are returned as
            // JSON.
            response.ExtraInformation = JsonConvert.SerializeObject(accountPaymentDetails);
        }

        /// <summary>
        /// Builds one paid invoice for an account, with a payment for each requested service, and
        /// appends that account's details to the shared list. The account is matched within the
        /// biller's tenant, skipping deleted ones. When a reference is given it is matched by
        /// ReferenceNumber1; otherwise it is matched by name, taking the highest Id when names
        /// repeat.
        /// </summary>
        private Invoice CreateAccountInvoice(Currency currency, InvoiceRequestAcount reqAccount, List<AccountPaymentDetails> accountPaymentDetails)
        {
            DAL.Account account = null;
            if (!string.IsNullOrWhiteSpace(reqAccount.Reference))
            {
                account = _context.Accounts.FirstOrDefault(f => f.ReferenceNumber1 == reqAccount.Reference && f.TenantId == _selectedBiller.TenantId && !f.IsDeleted);
            }
            else
            {
                account = _context.Accounts.OrderByDescending(a => a.Id).FirstOrDefault(f => f.Name == reqAccount.AccountName && f.TenantId == _selectedBiller.TenantId && !f.IsDeleted);
            }

            if (account == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.AccountIdServiceIdNotExist);
            }

            var accountPayment = new AccountPaymentDetails()
            {
                AccountName = account.Name,
                AccountNumber = account.ReferenceNumber1,
                Services = new List<ServicePaymentDetails>()
            };

            var totalAmount = reqAccount.Services.Sum(s=>s.Amount);
            // The invoice number is the account Id followed by the current time as HHmmss; account
            // 42 at 09:05:07 gives "42090507", which is parsed to 42090507.
            var invoiceNumber = $"{account.Id}{DateTime.Now:HHmmss}";
            // Amount and AmountPaid are both the service total, and the invoice is created already
            // Paid, with its expiry set to now.
            DAL.Invoice invoice = new DAL.Invoice()
            {
                Account = account,
                Amount = totalAmount,
                AmountPaid = totalAmount,
                Biller = _selectedBiller,
                CreationTime = DateTime.Now,
                Currency = currency,
                IssueDate = DateTime.Now,
                Number = Convert.ToInt64(invoiceNumber),
                Status = (int)InvoiceStatus.Paid,
                ExpireDate = DateTime.Now,
                TenantId = _selectedBiller.TenantId.GetValueOrDefault(),
                CreatorUserId = _selectedBiller.CreatorUserId
            };
            
            foreach (var reqService in reqAccount.Services)
            {
                var servicePayment = new ServicePaymentDetails() { Currency = currency.Name };
                DAL.Payment payment = CreateServicePayment(invoice, reqService, servicePayment);
                accountPayment.Services.Add(servicePayment);
                invoice.Payments.Add(payment);
            }

            accountPaymentDetails.Add(accountPayment);

            return invoice;
        }

        /// <summary>
        /// Checks the requested service against the biller's services and its amount, builds the
        /// display name and appends it to the invoice's extra information. It then fills the
        /// service's payment details and returns a new payment for the caller to attach.
        /// </summary>
        private DAL.Payment CreateServicePayment(DAL.Invoice invoice, ServiceData reqService, ServicePaymentDetails servicePayment)
        {
            var billerService = _selectedBiller.Services.FirstOrDefault(s => s.Id == reqService.Id);
            if (billerService == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidService);
            }

            if (reqService.Amount <= 0)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidAmount);
            }

            var serviceName = billerService.Name;
            var serviceNameAr = billerService.NameAr;

            ServiceField month;
            // When a Month field value is present, its placeholder and value are added to the
            // name; "Fees" with placeholder "Month" and value "3" becomes "Fees , Month:3".
            var monthValue = GetFieldValue(reqService.Id, reqService.Fileds, FieldsEnum.Month, _context, out month);
            if (!string.IsNullOrWhiteSpace(monthValue))
            {
                serviceName = $"{serviceName} , {month.Field.PlaceHolder}:{monthValue}";
                serviceNameAr = $"{serviceNameAr} , {month.Field.PlaceHolderAr}:{monthValue}";
            }

            invoice.ExtraInformation = $"{invoice.ExtraInformation}{serviceName} | ";
            invoice.ExtraInformationAr = $"{invoice.ExtraInformationAr}{serviceNameAr} | ";

            servicePayment.Amount = reqService.Amount;
            servicePayment.Service = serviceName;

            // The payment's extra information holds the same service name, in both languages.
            return CreatePayment(invoice, reqService.Amount, serviceName, serviceNameAr);
        }

        /// <summary>
        /// Pays one existing invoice, matched by account reference and invoice number. The invoice
        /// must be unpaid or partial, not expired, not deleted and in the biller's tenant; the
        /// oldest by issue date wins. The amount is then checked against TotalAmount().
        /// </summary>
        private void PayOfflineInvoice(InvoiceNotifyRes response)
        {
            // If no ServiceId was given, the first listed service supplies the id and the fields
            // that hold the account reference.
            if (_request.ServiceId <= 0 && _request.Services != null && _request.Services.Any())
            {
                _request.ServiceId = _request.Services.First().Id;
                _request.Fields = _request.Services.First().Fileds;
            }

            var refNumber1 = GetFieldValue(_request.ServiceId, _request.Fields, FieldsEnum.ReferenceNumber1, _context);
            long invoiceNumber = Convert.ToInt64(_request.InvoiceNumber);
            var invoice = _context.Invoices.Where(i => i.Account.ReferenceNumber1 == refNumber1
                                                && i.Number == invoiceNumber
                                                && (i.Status == (int)InvoiceStatus.UnPaid
                                                    || i.Status == (int)InvoiceStatus.Partial)
                                                && i.ExpireDate >= System.DateTime.Now
                                                && !i.IsDeleted
                                                && i.TenantId == _selectedBiller.TenantId).OrderBy(i => i.IssueDate).FirstOrDefault();

            if (invoice == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvoiceNotFound);
            }

            // Overpaying throws, and underpaying is allowed only when the invoice permits partial
            // payment. If TotalAmount() returns 100, paying 40 marks the invoice Partial, paying
            // 100 marks it Paid, and paying 120 throws.
            if (_request.Amount > invoice.TotalAmount())
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvoiceAmountGreatherThan);
            }

            if (_request.Amount < invoice.TotalAmount())
            {
                if (!invoice.IsPartiallyAllowed)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.InvoiceAmountLessThan);
                }
                else
                {
                    invoice.Status = (int)InvoiceStatus.Partial; //partially paid
                }
            }
            else
            {
                invoice.Status = (int)InvoiceStatus.Paid; // fully paid
            }

            // AmountPaid accumulates across notifications, so two payments of 40 raise it by 80.
            invoice.AmountPaid = invoice.AmountPaid + _request.Amount;

            var payment = CreatePayment(invoice, _request.Amount, string.Empty, string.Empty);
            invoice.Payments.Add(payment);
            _context.SaveChanges();
            response.InvoiceNumber = invoice.Number.ToString();
            // The reference returned is the payment's SystemReferenceNumber, which CreatePayment
            // sets only for Tahweel and card methods.
            response.ReferenceNumber = payment.SystemReferenceNumber;
        }

        /// <summary>
        /// Forwards the notification to the adapter chosen by the configuration's AdapterType.
        /// Fields are required, and the service must belong to the biller. The adapter's extra
        /// information, invoice number, reference number and SMS receipt are copied into the
        /// response.
        /// </summary>
        private void NotifyOnlineInvoice(InvoiceNotifyRes response)
        {
            if (_request.ServiceId <= 0 && _request.Services != null && _request.Services.Any())
            {
                _request.ServiceId = _request.Services.First().Id;
                _request.Fields = _request.Services.First().Fileds;
            }

            if (_request.Fields == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.Services_OutOfService);
            }

            var service = _selectedBiller.Services.FirstOrDefault(s => s.Id == _request.ServiceId);
            if (service == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidService);
            }

            // Dynamic Adapter:
            var adapter = BaseAdapter.CreateAdapter((AdapterType)_billerConfiguration.AdapterType);
            // Init receives the shared context, biller, configuration and language before Notify
            // is called.
            adapter.Init(CommunicationLogId, _selectedBiller, _billerConfiguration, _context, RequestLanguage);
            var adapterReq = new AdapterNotifyReq
            {
                Fields = _request.Fields,
                InvoiceNumber = _request.InvoiceNumber,
                MerchantId = _request.MerchantId,
                ServiceId = _request.ServiceId,
                TerminalId = _request.TerminalId,
                Amount = _request.Amount,
                CheqNum = _request.CheqNum,
                Currency = _request.Currency,
                PaymentMethod = _request.PaymentMethod,
                BraroNiaRefNo = _request.BraroNiaRefNo,
                StatusCode = _request.StatusCode,
                SystemTraceNum = _request.SystemTraceNum,
                TransactionRefNo = _request.TransactionRefNo,
                ReceiptNo = _request.ReceiptNo
            };
            var adapterRes = adapter.Notify(adapterReq);

            // Common Fields:           
            response.ExtraInformation = adapterRes.ExtraInformation;
            response.InvoiceNumber = adapterRes.InvoiceNumber;
            response.ReferenceNumber = adapterRes.ReferenceNumber;
            
            response.SMSReceipt = adapterRes.SMSReceipt;
        }

        /// <summary>
        /// Signs an external request by composing its transaction time, biller id and invoice
        /// number as key-value pairs and hashing them with the given secret.
        /// </summary>
        private string GenerateRequestSecureHash(InvoiceNotifyServiceExternalReq externalRequest, string secretKey)
        {
            Dictionary<string, string> pairValues = new Dictionary<string, string>();
            pairValues.Add(INVConstants.PS_TxnDateTime, externalRequest.PS_TxnDateTime);
            pairValues.Add(INVConstants.PS_BillerId, externalRequest.PS_BillerId.ToString());
            pairValues.Add(INVConstants.PS_InvoiceNo, externalRequest.PS_InvoiceNo);

            return SecureHash.GenerateSecureHash(pairValues.ComposeData(), secretKey);
        }

        /// <summary>
        /// Groups the requested services by account. With a positive ServiceId, one account is
        /// built from the request's own fields, amount and service; otherwise each listed service
        /// is placed by its ReferenceNumber1 and AccountName field values.
        /// </summary>
        private List<InvoiceRequestAcount> FormatRequestAccounts()
        {
            List<InvoiceRequestAcount> requestAccounts = new List<InvoiceRequestAcount>();
            if (_request.ServiceId > 0)
            {
                var accNumber = GetFieldValue(_request.ServiceId, _request.Fields, FieldsEnum.ReferenceNumber1, _context);
                var accName = GetFieldValue(_request.ServiceId, _request.Fields, FieldsEnum.AccountName, _context);
                requestAccounts.Add(new InvoiceRequestAcount() 
                {
                    Reference = accNumber,
                    AccountName = accName,
                    Services = new List<ServiceData>()
                    {
                        new ServiceData()
                        {
                            Id = _request.ServiceId,
                            Amount = _request.Amount,
                            Fileds = _request.Fields
                        }
                    }
                });
            }
            else if (_request.Services != null && _request.Services.Any())
            {
                foreach (var service in _request.Services)
                {
                    var accNumber = GetFieldValue(service.Id, service.Fileds, FieldsEnum.ReferenceNumber1, _context);
                    var accName = GetFieldValue(service.Id, service.Fileds, FieldsEnum.AccountName, _context);
                    // A service joins an existing entry with the same reference, and when the
                    // reference is blank the account name must match as well. For example, two
                    // services with reference "A1" produce one entry holding both.
                    var reqAccount = requestAccounts.FirstOrDefault(a => a.Reference == accNumber && (!string.IsNullOrWhiteSpace(accNumber) || a.AccountName == accName));
                    if (reqAccount != null)
                    {
                        reqAccount.Services.Add(service);
                    }
                    else
                    {
                        requestAccounts.Add(new InvoiceRequestAcount() { Reference = accNumber, AccountName = accName, Services = new List<ServiceData>() { service } });
                    }
                }
            }

            return requestAccounts;
        }

        /// <summary>
        /// Creates an unsaved payment for the invoice, stamped with the current time, the biller's
        /// tenant and creator, and the request's trace number and terminal id. It uses the payment
        /// method of the request's type in that tenant, which is null when none exists.
        /// </summary>
        private DAL.Payment CreatePayment(Invoice invoice, decimal amount, string extraInfo, string extraInfoAr) {

            var PaymentMethod = _context.PaymentMethods.FirstOrDefault(x => x.Type == (int)_request.PaymentMethod && x.TenantId == _selectedBiller.TenantId);

            DAL.Payment payment = new DAL.Payment()
            {
                Amount = amount,
                CreationTime = DateTime.Now,
                Currency = invoice.Currency,
                IsDeleted = false,
                PaidDate = DateTime.Now,
                PaymentMethod = PaymentMethod,
                CreatorUserId = _selectedBiller.CreatorUserId,
                TraceNumber = _request.SystemTraceNum,
                TenantId = _selectedBiller.TenantId,
                ExtraInformation = extraInfo,
                ExtraInformationAr = extraInfoAr,
                TerminalId = _request.TerminalId
            };

            // Reference numbers depend on the method. Tahweel takes BraroNiaRefNo and
            // TransactionRefNo; Card and CardTest take a fresh GUID as 32 hex digits plus the
            // cheque number; Cash and any other value leave both unset.
            switch (_request.PaymentMethod)
            {
                case InvoicePaymentMethod.Tahweel:
                    payment.SystemReferenceNumber = _request.BraroNiaRefNo.ToString();
                    payment.NetworkReferenceNumber = _request.TransactionRefNo;
                    break;
                case InvoicePaymentMethod.Card:
                case InvoicePaymentMethod.CardTest:
                    payment.SystemReferenceNumber = Guid.NewGuid().ToString("N");
                    payment.NetworkReferenceNumber = _request.CheqNum;
                    break;
                case InvoicePaymentMethod.Cash:
                    break;
            }

            return payment;
        }
    }
}
