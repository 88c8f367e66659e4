/*
 * Looks up the invoice data a payment terminal shows for one merchant, then fills the response
 * with the account name, up to three reference numbers, the invoice list and a total count.
 * Execute sets default paging, resolves the merchant's biller and its first configuration, and
 * logs the request. It then takes one of three paths based on the configuration's IntegrationType.
 * The Online path asks an external adapter. The Goods path finds or creates an account. Any other
 * value reads open invoices from the database. The helpers take their input from the private
 * fields that Execute sets, so they only work after Execute has assigned them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using DAL;
using INVCHost.Adaptors;
using INVCHost.Manager;
using INVCHost.Messages;

namespace INVCHost.Services
{
    public class FetchInvoiceService : ServiceBase<FetchInvoiceReq, FetchInvoiceRes>
    {
        /// <summary>
        /// These four fields are set in Execute before any helper runs, and all three helpers share
        /// the same database context through them.
        /// </summary>
        private FetchInvoiceReq _request;
        private InvoiceCloudEntities _context;
        private Biller _selectedBiller;
        private BillerConfiguration _billerConfiguration;
        protected override void Execute(FetchInvoiceReq request, FetchInvoiceRes response)
        {
            // Zero or negative paging values become page size 10 and page 1. Only GetOnlineInvoice
            // passes paging on, so the other paths ignore it.
            if (request.PageSize <= 0)
            {
                request.PageSize = 10;
            }
            if (request.CurrentPage <= 0)
            {
                request.CurrentPage = 1;
            }
            if (request.MerchantId <= 0)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidRequest);
            }
            _request = request;
            _context = new InvoiceCloudEntities();
            _selectedBiller = _context.Billers.FirstOrDefault(m => m.MerchantId == request.MerchantId);

            if (_selectedBiller == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.BillerNotSelected);
            }
            // An empty or whitespace TerminalId is logged as 0. Non-numeric text makes
            // Convert.ToInt64 throw before any path runs.
            long terminalId = 0;
            if (!string.IsNullOrWhiteSpace(request.TerminalId))
            {
                terminalId = Convert.ToInt64(request.TerminalId);
            }
            // The log entry is written once the biller is found but before the configuration
            // check, so a biller with no configuration still gets logged.
            LogManager.LogCommunicationMessageAsync(null, null, null, null, 0, terminalId, request.MerchantId, 0, 0, 0, null, CommunicationLogId);

            // Only the first configuration row is used, even if the biller has more than one.
            _billerConfiguration = _selectedBiller.BillerConfigurations.FirstOrDefault();
            if (_billerConfiguration == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.BillerHasNoConfiguration);
            }

            #region [ Inquire Process based on BillerConfiguration ]
            // Only Online and Goods are named here. Every other IntegrationType value, including
            // unknown ones, goes to the offline database lookup.
            if (_billerConfiguration.IntegrationType == (int)InvoiceBillerIntegrationType.Online) //Online
            {
                GetOnlineInvoice(response);
            }
            else if (_billerConfiguration.IntegrationType == (int)InvoiceBillerIntegrationType.Goods) //goods
            {
                CheckAccounts(response);
            }
            else //Offline
            {
                GetOfflineInvoices(response);
            }
            #endregion
        }

        /// <summary>
        /// Returns at most one open invoice, taken from the local Invoices table, for the account
        /// whose ReferenceNumber1 comes from the request fields.
        /// </summary>
        private void GetOfflineInvoices(FetchInvoiceRes response)
        {
            #region [ Converting data from SiteMap fields ]
            // If no ServiceId is given but Services has entries, the first service supplies both
            // the id and the fields, and later services are ignored.
            if (_request.ServiceId <= 0 && _request.Services != null && _request.Services.Any())
            {
                _request.ServiceId = _request.Services.First().Id;
                _request.Fields = _request.Services.First().Fileds;
            }
            var refNumber1 = GetFieldValue(_request.ServiceId, _request.Fields, FieldsEnum.ReferenceNumber1, _context);
            #endregion

            #region [ Retrieve Invoice ]
            // An invoice qualifies only if it is Unpaid or PartiallyPaid, has not expired by the
            // current time, is not deleted, and belongs to the biller's tenant.
            var invoiceSingleData = _context.Invoices
                            .Where(i => i.Account.ReferenceNumber1 == refNumber1 && (i.Status == (int)InvoiceStatusEnum.Unpaid || i.Status == (int)InvoiceStatusEnum.PartiallyPaid) &&
                            i.ExpireDate >= DateTime.Now && !i.IsDeleted && i.TenantId == _selectedBiller.TenantId);
            // An optional invoice number narrows the match. It must parse as a long, or
            // Convert.ToInt64 throws.
            if (!string.IsNullOrWhiteSpace(_request.InvoiceNumber))
            {
                var invNumber = Convert.ToInt64(_request.InvoiceNumber);
                invoiceSingleData = invoiceSingleData.Where(i => i.Number == invNumber);
            }
            // When several invoices qualify, the one with the earliest IssueDate is returned.
            var firstInvoice = invoiceSingleData.OrderBy(i => i.IssueDate).FirstOrDefault();
            if (firstInvoice == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.NoInvoiceFound);
            }
            // Example with a TotalAmount of 100: a request for 120 gives InvalidAmount. A request
            // for 60 gives CantPayPartially unless IsPartiallyAllowed is set. A request for 100
            // passes.
            if (_request.ApplyBusinessRoles)
            {
                if (_request.Amount > firstInvoice.TotalAmount())
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.InvalidAmount);
                }
                if (_request.Amount < firstInvoice.TotalAmount() && !firstInvoice.IsPartiallyAllowed)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.CantPayPartially);
                }
            }

            #endregion

            #region [ Setting Response Out Parameters ]
            // An invoice with no Account leaves the name and reference fields unset.
            if (firstInvoice.Account != null)
            {
                response.AccountName = firstInvoice.Account.Name;
                response.Reference1 = firstInvoice.Account.ReferenceNumber1;
                response.Reference2 = firstInvoice.Account.ReferenceNumber2;
                response.Reference3 = firstInvoice.Account.ReferenceNumber3;
            }
            #endregion
            #region [ Invoices Data ]
            // A null Currency falls back to INVConstants.DefaultCurrency, and a null ExpireDate
            // becomes DateTime's default value.
            InvoiceData invoice = new InvoiceData
            {
                InvoiceNo = firstInvoice.Number.ToString(),
                Amount = firstInvoice.TotalAmount(),
                Currency = firstInvoice.Currency != null ? firstInvoice.Currency.Name : INVConstants.DefaultCurrency,
                DueDate = firstInvoice.ExpireDate.GetValueOrDefault(),
                AllowPartialPayment = firstInvoice.IsPartiallyAllowed
            };
            // DisplayData is a pipe-separated string: the amount with two decimals and the
            // currency text from InvoiceNotificationMessages.Get, then the due date as dd/MM/yyyy,
            // then a closing pipe. For example, an amount of 12.5 renders as "12.50" followed by
            // the currency text.
            var currency = InvoiceNotificationMessages.Get(invoice.Currency);
            invoice.DisplayData = string.Format("{0:0.00} {1}|{2:dd/MM/yyyy}|",
                        invoice.Amount,
                        currency,
                        invoice.DueDate);
            response.Invoices = new List<InvoiceData>() { invoice };
            response.TotalCount = 1;
            #endregion
        }

        /// <summary>
        /// With a ServiceId, resolves the account and may create one for the two special services.
        /// Without one, checks that every listed service maps to an existing account. Either way it
        /// returns a single invoice entry for that account.
        /// </summary>
        private void CheckAccounts(FetchInvoiceRes response)
        {
            #region [ Create New Account ]

            Account dalAccount = null;
            if (_request.ServiceId > 0)
            {
                string refNumber1 = GetFieldValue(_request.ServiceId, _request.Fields, FieldsEnum.ReferenceNumber1, _context);
                string accName = GetFieldValue(_request.ServiceId, _request.Fields, FieldsEnum.AccountName, _context);
                // The existing-account lookup runs before the service type is known. For a service
                // that is not special, this lookup result is the final account.
                dalAccount = _context.Accounts.FirstOrDefault(f => f.ReferenceNumber1 == refNumber1 && f.TenantId == _selectedBiller.TenantId && !f.IsDeleted);
                var service = _selectedBiller.Services.Where(s => s.Id == _request.ServiceId).FirstOrDefault();
                if (service == null)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.ServiceNotFound);
                }
                // ExternalServiceId is stored as text, so the enum's integer value is written as a
                // plain decimal string before comparing.
                if(service.ExternalServiceId == ((int)SpecialServices.NewAccountWithPredefinedRefNo).ToString("D"))
                {
                    // With a predefined reference, an account that already uses that reference is
                    // rejected, and both the reference and the name are required.
                    if (dalAccount != null)
                    {
                        throw new InvoiceCloudException(ErrorMessagesEnum.AccountExist);
                    }
                    if(string.IsNullOrWhiteSpace(refNumber1) || string.IsNullOrWhiteSpace(accName))
                    {
                        throw new InvoiceCloudException(ErrorMessagesEnum.MandatoryFieldsMissing);
                    }
                    dalAccount = new Account()
                    {
                        CreationTime = DateTime.Now,
                        CreatorUserId = _selectedBiller.CreatorUserId,
                        IsDeleted = false,
                        Name = accName,
                        ReferenceNumber1 = refNumber1,
                        TenantId = _selectedBiller.TenantId.GetValueOrDefault(),
                    };
                    _context.Accounts.Add(dalAccount);
                    // SaveChanges runs at once, so this inquiry writes the new account to the
                    // database before the response is built.
                    _context.SaveChanges();
                }
                else if (service.ExternalServiceId == ((int)SpecialServices.NewAccountWithGeneratedRefNo).ToString("D"))
                {
                    if (string.IsNullOrWhiteSpace(accName))
                    {
                        throw new InvoiceCloudException(ErrorMessagesEnum.MandatoryFieldsMissing);
                    }
                    dalAccount = new Account()
                    {
                        CreationTime = DateTime.Now,
                        CreatorUserId = _selectedBiller.CreatorUserId,
                        IsDeleted = false,
                        Name = accName,
                        ReferenceNumber1 = _selectedBiller.Id + DateTime.Now.ToString("yyMMddHHmmss"),
                        TenantId = _selectedBiller.TenantId.GetValueOrDefault(),
                    };
                    _context.Accounts.Add(dalAccount);
                    _context.SaveChanges();
                }
            }
            #endregion

            else if (_request.Services != null && _request.Services.Any())
            {
                _request.Services.Reverse();
                // Each listed service must belong to the biller. dalAccount is overwritten on
                // every pass, so after the loop it holds the last service's account. Any missing
                // account stops the loop with NoDataFound.
                foreach (var service in _request.Services)
                {
                    var selectedService = _selectedBiller.Services.Where(s => s.Id == service.Id).FirstOrDefault();
                    if (selectedService == null)
                    {
                        throw new InvoiceCloudException(ErrorMessagesEnum.ServiceNotFound);
                    }
                    if (selectedService.ExternalServiceId == ((int)SpecialServices.NewAccountWithGeneratedRefNo).ToString("D"))
                    {
                        string accountName = GetFieldValue(service.Id, service.Fileds, FieldsEnum.AccountName, _context);
                        // Accounts with a generated reference are found by name. When several
                        // share the name, the highest Id wins.
                        dalAccount = _context.Accounts.OrderByDescending(a => a.Id).FirstOrDefault(f => f.Name == accountName && f.TenantId == _selectedBiller.TenantId && !f.IsDeleted);
                    }
                    else
                    {
                        string refNumber1 = GetFieldValue(service.Id, service.Fileds, FieldsEnum.ReferenceNumber1, _context);
                        dalAccount = _context.Accounts.FirstOrDefault(f => f.ReferenceNumber1 == refNumber1 && f.TenantId == _selectedBiller.TenantId && !f.IsDeleted);
                    }
                    if (dalAccount == null)
                    {
                        throw new InvoiceCloudException(ErrorMessagesEnum.NoDataFound);
                    }
                }
                // The per-service amounts must add up exactly to the request Amount. For example,
                // 30 plus 20 passes for 50 and fails for 49.
                if(_request.ApplyBusinessRoles)
                {
                    var totalAmount = _request.Services.Sum(s => s.Amount);
                    if (_request.Amount!=totalAmount)
                    {
                        throw new InvoiceCloudException(ErrorMessagesEnum.TotalAmountMismatch);
                    }
                }
            }
            // dalAccount is still null here when no ServiceId and no Services were given, or when
            // a regular service's reference matched no account.
            if (dalAccount == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.NoDataFound);
            }
            #region [ Setting Response Out Parameters ]
            response.AccountName = dalAccount.Name;
            response.Reference1 = dalAccount.ReferenceNumber1;
            response.Reference2 = dalAccount.ReferenceNumber2;
            response.Reference3 = dalAccount.ReferenceNumber3;
            #endregion

            #region [ Invoices Data ]

            // This path always returns exactly one entry: an empty invoice number, an Amount of
            // int.MaxValue, the default currency, the current time as due date, and partial
            // payment allowed.
            response.Invoices = new List<InvoiceData>() { new InvoiceData()
                        {
                            InvoiceNo = string.Empty,
                            Amount = int.MaxValue,
                            Currency = INVConstants.DefaultCurrency,
                            DueDate = DateTime.Now,
                            AllowPartialPayment = true
                        }};
            response.TotalCount = 1;
            #endregion

        }

        /// <summary>
        /// Hands the inquiry to the adapter named by the configuration's AdapterType and copies the
        /// adapter's result into the response field by field.
        /// </summary>
        private void GetOnlineInvoice(FetchInvoiceRes response)
        {
            if (_request.ServiceId <= 0 && _request.Services != null && _request.Services.Any())
            {
                _request.ServiceId = _request.Services.First().Id;
                _request.Fields = _request.Services.First().Fileds;
            }
            #region [ Converting data from SiteMap fields ]
            // The null check comes after the first-service fallback, so Fields may have come from
            // Services.
            if (_request.Fields == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidRequest);
            }
            // mapService only confirms that the service belongs to this biller. It is not passed
            // to the adapter.
            var mapService = _selectedBiller.Services.Where(s => s.Id == _request.ServiceId).FirstOrDefault();
            if (mapService == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.ServiceNotFound);
            }
            #endregion

            #region [ Get invoice from adapter ]
            var adapter = BaseAdapter.CreateAdapter((AdapterType)_billerConfiguration.AdapterType);
            // Init must run before Inquire. It gives the adapter the log id, the biller, the
            // configuration, the shared context and the request language.
            adapter.Init(CommunicationLogId, _selectedBiller, _billerConfiguration, _context, RequestLanguage);
            var req = new AdapterInquireReq()
            {
                Fields = _request.Fields,
                InvoiceNumber = _request.InvoiceNumber,
                MerchantId = _request.MerchantId,
                ServiceId = _request.ServiceId,
                TerminalId = _request.TerminalId,
                Amount = _request.Amount,
                ApplyBusinessRoles = _request.ApplyBusinessRoles,
                CurrentPage = _request.CurrentPage,
                PageSize = _request.PageSize,
            };
            var invResp = adapter.Inquire(req);
            response.AccountName = invResp.AccountName;
            response.Reference1 = invResp.Reference1;
            response.Reference2 = invResp.Reference2;
            response.Reference3 = invResp.Reference3;
            response.Invoices = invResp.Invoices;
            response.TotalCount = invResp.TotalCount;
            #endregion
        }
    }
}
