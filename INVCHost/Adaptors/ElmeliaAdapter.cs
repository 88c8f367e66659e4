/*
 * Handles inquiry and payment notification for one biller's premium and policy services. Each
 * request is split by the external service id of the requested service: the Proposals service is
 * handled by business case number, and every other service by client number and policy number.
 * Inquire turns premium or bill data into InvoiceData entries with pipe-delimited display text,
 * and when ApplyBusinessRoles is set it throws InvoiceCloudException for amounts that break the
 * payment rules. Notify runs the same kind of checks, then records a paid Invoice with one Payment
 * from CreatePayment and a two-language receipt from ComposeReceiptData or
 * ComposeProposalReceiptData. Both paths find or create an Account keyed by ReferenceNumber1 and
 * tenant; inquiry saves a new account at once, while notification saves it in the same SaveChanges
 * as the invoice. GetPensionFlag maps a policy service to P or NP, which decides between a fixed
 * premium and a payment up to a yearly limit.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Common.Constants;
using DAL;
using INVCHost.Communicator.Messages.TalvoTra;
using INVCHost.Enums;
using INVCHost.Manager;
using INVCHost.Messages;
using Newtonsoft.Json;
using INVCHost.Communicator.Messages;

namespace INVCHost.Adaptors
{
    /// <summary>
    /// Adapter built on BaseAdapter. It reads the inherited SelectedBiller, DbContext,
    /// GetFieldValue and GetBillerLocalText, so the base must have a biller and context in place
    /// before Inquire or Notify is called.
    /// </summary>
    public class ElmeliaAdapter : BaseAdapter
    {
        /// <summary>
        /// Holds no state of its own and only passes the adapter type to the base.
        /// </summary>
        public ElmeliaAdapter(AdapterType adapterType) : base(adapterType)
        {
        }

        #region Inquire
        /// <summary>
        /// Entry point for inquiries. It fills a new response through one of two helpers and
        /// returns it; any rule violation leaves through an exception instead.
        /// </summary>
        public override AdapterInquireRes Inquire(AdapterInquireReq request)
        {
            AdapterInquireRes response = new AdapterInquireRes();
            // Precondition: request.ServiceId must match one of SelectedBiller.Services. Otherwise
            // FirstOrDefault yields null and reading ExternalServiceId throws. The stored id goes
            // through Convert.ToInt32 before the cast, so it may be held as a number or as a
            // numeric string.
            GarvirelExternalServices exService = (GarvirelExternalServices)Convert.ToInt32(SelectedBiller.Services.FirstOrDefault(s => s.Id == request.ServiceId).ExternalServiceId);

            // Only the Proposals service is keyed by case number. Every other external service
            // value, including unexpected ones, goes to the policy path, which gets exService so
            // it can choose the pension flag.
            if (exService == GarvirelExternalServices.Proposals)
            {
                ProposalsInquiry(request, response);
            }
            else
            {
                PolicyInquiry(request, response, exService);
            }

            return response;
        }

        /// <summary>
        /// Builds the single invoice for a proposal, optionally enforces exact payment, and makes
        /// sure an account exists for the case number.
        /// </summary>
        private void ProposalsInquiry(AdapterInquireReq request, AdapterInquireRes response)
        {
            // The BusinessCaseNo field wins; a null, empty or whitespace value falls back to the
            // request's InvoiceNumber, so either source can carry the case number.
            string caseNumber = GetFieldValue(request.ServiceId, request.Fields, FieldsEnum.BusinessCaseNo);
            if (string.IsNullOrWhiteSpace(caseNumber))
                caseNumber = request.InvoiceNumber;
            var proposalRequest = new RetrievePremiumRequest()
            {
                CaseNo = caseNumber
            };

            // The proposal starts as an empty RetrievePremiumResponse. It is replaced by a fixed
            // JSON payload only when the case number equals one of the two values below. The
            // payloads use single quotes, which Newtonsoft.Json accepts, and every proposal field
            // read afterwards comes from this object.
            RetrievePremiumResponse proposal = new RetrievePremiumResponse();
            if (caseNumber == "77700000623")
            {
                proposal = JsonConvert.DeserializeObject<RetrievePremiumResponse>(@"{'agentNumber':'AG102030','productId':'777','productName':'DALLAVIK Investment & Care','sumAssured':'20000','lifeAssuredName':'Sample Owner One','businessCaseNo':'BC77700000623','policyOwnerName':'Sample Owner One','proposalReceivedDate':'04/03/2019','premiumAmountDue':'144.09','policyStartDate':'01/03/2019','premiumFrequency':'Monthly','currency':'EGP','maturityAge':'60','regionId':'050','annuityTerm':'','responseCode':'200','status':'SUCCESS','message':'SUCCESS'}");
            }
            else if (caseNumber == "77700000621")
            {
                proposal = JsonConvert.DeserializeObject<RetrievePremiumResponse>(@"{'agentNumber':'AG102030','productId':'400','productName':'DALLAVIK Investment & Care','sumAssured':'100000','lifeAssuredName':'Sample Owner Two  ','businessCaseNo':'BC77700000621','policyOwnerName':'Sample Owner Two ','proposalReceivedDate':'04/03/2019','premiumAmountDue':'708.46','policyStartDate':'01/03/2019','premiumFrequency':'Monthly','currency':'EGP','maturityAge':'60','regionId':'050','annuityTerm':'','responseCode':'200','status':'SUCCESS','message':'SUCCESS'}");
            }

            // Proposals always produce exactly one invoice, so the list is created fresh here.
            response.Invoices = new List<InvoiceData>();

            // Labels are fetched once from the biller's localized texts and reused while the
            // display string is built.
            string labelBusinessCaseNo = GetBillerLocalText(BillerLocalEnum.BusinessCaseNo);
            string labelProposalAmount = GetBillerLocalText(BillerLocalEnum.ProposalAmount);
            string labelPolicyCurrency = GetBillerLocalText(BillerLocalEnum.PolicyCurrency);
            string labelAgentNumber = GetBillerLocalText(BillerLocalEnum.AgentNumber);

            // Amount is parsed from the premiumAmountDue string with Convert.ToDecimal under the
            // current culture, so a blank or non-numeric value throws FormatException. Partial
            // payment is off because the premium must be paid in full, and DueDate is simply the
            // time of the inquiry.
            var invoice = new InvoiceData
            {
                InvoiceNo = proposal.businessCaseNo,
                Currency = proposal.currency,
                AllowPartialPayment = false,
                Amount = Convert.ToDecimal(proposal.premiumAmountDue),
                Title = $"{proposal.businessCaseNo} {proposal.currency}",
                DueDate = DateTime.Now
            };
            // DisplayData is a run of label|value pairs, each segment ending in a pipe, for
            // example "Case No|BC1|Currency|X|Agent|A1|". Later steps append more pairs in the
            // same shape, so the order of the appends below is the order the pairs appear.
            invoice.DisplayData = $"{labelBusinessCaseNo}|{invoice.InvoiceNo}|{labelPolicyCurrency}|{invoice.Currency}|{labelAgentNumber}|{proposal.agentNumber}|";

            // The product id is compared as text against the enum's integer value. Only the
            // Lumpsum product can add a sum-assured line; other products skip straight to the
            // amount pair.
            if (proposal.productId == ((int)GarvirelSBProductsEnum.Lumpsum).ToString())
            {
                // A lump-sum term with a non-blank sumAssured adds a LumpsumAmount pair. The value
                // is formatted with two decimals, so "20000" is shown as 20000.00.
                if (proposal.annuityTerm == ((int)GarvirelAnnuityTermEnum.LookupLumpsum).ToString() && !string.IsNullOrWhiteSpace(proposal.sumAssured))
                {
                    string labelLumpsumAmount = GetBillerLocalText(BillerLocalEnum.LumpsumAmount);
                    invoice.DisplayData += $"{labelLumpsumAmount}|{Convert.ToDecimal(proposal.sumAssured):0.00}|";
                }
                else if (proposal.annuityTerm == ((int)GarvirelAnnuityTermEnum.LookupMonthlyAnnuity10).ToString() ||
                    proposal.annuityTerm == ((int)GarvirelAnnuityTermEnum.LookupMonthlyAnnuity15).ToString())
                {
                    // Monthly annuity terms 10 or 15 show the same sumAssured figure under the
                    // MonthlyAnnuity label. Any other term, including an empty one, adds nothing
                    // here.
                    if (!string.IsNullOrWhiteSpace(proposal.sumAssured))
                    {
                        string labelMonthlyAnnuity = GetBillerLocalText(BillerLocalEnum.MonthlyAnnuity);
                        invoice.DisplayData += $"{labelMonthlyAnnuity}|{Convert.ToDecimal(proposal.sumAssured):0.00}|";
                    }
                }
            }
            // The proposal amount pair always comes last. For example, a due premium of 144.09
            // ends the string with "…|144.09|".
            invoice.DisplayData += $"{labelProposalAmount}|{invoice.Amount:0.00}|";

            // Outside business rules a foreign currency does not block the inquiry. The invoice is
            // still listed and only carries a ValidationMsg. The comparison ignores case under the
            // invariant culture.
            if (!proposal.currency.Equals(INVConstants.DefaultCurrency, StringComparison.InvariantCultureIgnoreCase))
            {
                invoice.ValidationMsg = GetBillerLocalText(BillerLocalEnum.ForeignCurrencyErr);
            }

            response.Invoices.Add(invoice);

            // With business rules on, the currency check comes first and the amount must then
            // match exactly. With 100.00 due, a request of 100.01 raises OverPayment and 99.99
            // raises PartialPayment.
            if (request.ApplyBusinessRoles)
            {
                if (!invoice.Currency.Equals(INVConstants.DefaultCurrency, StringComparison.InvariantCultureIgnoreCase))
                    throw new InvoiceCloudException(GetBillerLocalText(BillerLocalEnum.ForeignCurrencyErr));

                if (request.Amount > invoice.Amount)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.OverPayment);
                }
                else if (request.Amount < invoice.Amount)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.PartialPayment);
                }
            }

            // The account name shown and stored is the proposal's policy owner name.
            string accountName = proposal.policyOwnerName;

            // Accounts are matched on ReferenceNumber1 equal to the case number, within the
            // biller's tenant, ignoring soft-deleted rows. A later notification for the same case
            // finds this same row.
            Account account = DbContext.Accounts.FirstOrDefault(f => f.ReferenceNumber1 == caseNumber &&
                                                                     f.TenantId == SelectedBiller.TenantId &&
                                                                     !f.IsDeleted);

            // A missing account is created and saved right away, so a plain inquiry with no
            // payment still leaves an account row behind. A null TenantId is stored as 0 through
            // GetValueOrDefault.
            if (account == null)
            {
                account = new Account
                {
                    CreationTime = DateTime.Now,
                    CreatorUserId = SelectedBiller.CreatorUserId,
                    IsDeleted = false,
                    Name = accountName,
                    ReferenceNumber1 = caseNumber,
                    TenantId = SelectedBiller.TenantId.GetValueOrDefault()
                };
                DbContext.Accounts.Add(account);
                DbContext.SaveChanges();
            }

            // Reference1 echoes the case number. TotalCount is always 1 because no paging applies
            // to proposals.
            response.AccountName = accountName;
            response.Reference1 = caseNumber;
            response.TotalCount = response.Invoices.Count;
        }

        /// <summary>
        /// Lists up to nine bills for a client's policies, optionally enforces payment rules on the
        /// requested one, makes sure an account exists for the client, then pages the result.
        /// </summary>
        private void PolicyInquiry(AdapterInquireReq request, AdapterInquireRes response, GarvirelExternalServices exService)
        {
            // ReferenceNumber1 carries the client number. It selects the bills and also keys the
            // account row.
            string refNumber1 = GetFieldValue(request.ServiceId, request.Fields, FieldsEnum.ReferenceNumber1);
            string policyNo = GetFieldValue(request.ServiceId, request.Fields, FieldsEnum.PolicyNumber);
            // Same fallback as for proposals: a blank PolicyNumber field uses the request's
            // InvoiceNumber instead.
            if (string.IsNullOrWhiteSpace(policyNo))
                policyNo = request.InvoiceNumber;
            // The flag decides how each bill below is priced: NP gives a fixed premium, P gives an
            // open amount up to the yearly allowance.
            GarvirelPensionEnum pensionFlag = GetPensionFlag(exService);
            var billExRequest = new BillEnquiryRequest()
            {
                pensionFlag = pensionFlag.ToString(),
                clientNumber = refNumber1,
                policyNumber = policyNo
            };

            // The bill response starts empty and is replaced by a fixed JSON payload only for the
            // two client numbers below. All policy data used afterwards comes from its policyList.
            BillEnquiryResponse billExResponse = new BillEnquiryResponse();
            if (billExRequest.clientNumber == "50000746")
            {
                billExResponse = JsonConvert.DeserializeObject<BillEnquiryResponse>(@"{'validationResult':null,'policyList':[{'agentNumber':'60000022','clientID':'50000746','productID':'106','productName':'DALLAVIK Protection (EGP)         ','sumAssured':'30000','depositeAmtTillDate':'','depositeAmtCurrentYr':'','totalAmtAllowedForYr':'','lifeAssuredName':'Test Client Three','policyNumber':'00001143','policyOwnerName':'Test Client Three','policyStatus':'IF','proposalReceivedDate':'31/10/2018','uniqueNumber':'0000114331102019','premiumDueDate':'31/10/2019','premiumAmountDue':'565.46','customerNotificationFees':'','policyStartDate':'31/10/2018','policyEndDate':'31/10/2028','lastPaidAmount':'565.46','lastPaidDate':'31/10/2019','premiumFrequency':'01','currency':'EGP','annuityTerm':'10','maturityAge':'66','regionId':'50'},{'agentNumber':'60000023','clientID':'50000746','productID':'106','productName':'DALLAVIK Protection (EGP)         ','sumAssured':'30000','depositeAmtTillDate':'','depositeAmtCurrentYr':'','totalAmtAllowedForYr':'','lifeAssuredName':'Test Client Three','policyNumber':'00001157','policyOwnerName':'Test Client Three','policyStatus':'IF','proposalReceivedDate':'23/10/2018','uniqueNumber':'0000115723102019','premiumDueDate':'23/10/2019','premiumAmountDue':'565.46','customerNotificationFees':'','policyStartDate':'23/10/2018','policyEndDate':'23/10/2028','lastPaidAmount':'565.46','lastPaidDate':'23/10/2019','premiumFrequency':'01','currency':'EGP','annuityTerm':'10','maturityAge':'66','regionId':'50'},{'agentNumber':'60000023','clientID':'50000746','productID':'106','productName':'DALLAVIK Protection (EGP)         ','sumAssured':'30000','depositeAmtTillDate':'','depositeAmtCurrentYr':'','totalAmtAllowedForYr':'','lifeAssuredName':'Test Client Three','policyNumber':'00001170','policyOwnerName':'Test Client Three','policyStatus':'IF','proposalReceivedDate':'25/10/2018','uniqueNumber':'0000117025102019','premiumDueDate':'25/10/2019','premiumAmountDue':'565.46','customerNotificationFees':'','policyStartDate':'25/10/2018','policyEndDate':'25/10/2028','lastPaidAmount':'565.46','lastPaidDate':'25/10/2019','premiumFrequency':'01','currency':'EGP','annuityTerm':'10','maturityAge':'66','regionId':'50'}],'responseCode':'200','status':'SUCCESS','message':null}");
            }
            else if (billExRequest.clientNumber == "50000760")
            {
                billExResponse = JsonConvert.DeserializeObject<BillEnquiryResponse>(@"{'validationResult':null,'policyList':[{'agentNumber':'60000023','clientID':'50000760','productID':'400','productName':'DALLAVIK New Pension (EGP)        ','sumAssured':'800.68','depositeAmtTillDate':'16979','depositeAmtCurrentYr':'16979','totalAmtAllowedForYr':'33021','lifeAssuredName':'Sample Client Four','policyNumber':'00001206','policyOwnerName':'Sample Client Four','policyStatus':'IF','proposalReceivedDate':'05/05/2017','uniqueNumber':'00001206','premiumDueDate':'','premiumAmountDue':'','customerNotificationFees':'','policyStartDate':'05/05/2017','policyEndDate':'05/05/2039','lastPaidAmount':'1000','lastPaidDate':'02/03/2019','premiumFrequency':'00','currency':'EGP','annuityTerm':'10','maturityAge':'50','regionId':'50'},{'agentNumber':'60000023','clientID':'50000760','productID':'400','productName':'DALLAVIK New Pension (EGP)        ','sumAssured':'800.68','depositeAmtTillDate':'10000','depositeAmtCurrentYr':'5000','totalAmtAllowedForYr':'50000','lifeAssuredName':'Sample Client Four','policyNumber':'00001207','policyOwnerName':'Sample Client Four','policyStatus':'IF','proposalReceivedDate':'01/06/2018','uniqueNumber':'00001207','premiumDueDate':'','premiumAmountDue':'','customerNotificationFees':'','policyStartDate':'01/06/2018','policyEndDate':'05/05/2039','lastPaidAmount':'1000','lastPaidDate':'02/03/2019','premiumFrequency':'00','currency':'EGP','annuityTerm':'10','maturityAge':'50','regionId':'50'}],'responseCode':'200','status':'SUCCESS','message':null}");
            }


            // When a policy number is known, the list is cut down to that policy. Otherwise every
            // policy returned for the client is kept.
            if (!string.IsNullOrWhiteSpace(billExRequest.policyNumber))
            {
                billExResponse.policyList = billExResponse.policyList.Where(p => p.policyNumber == billExRequest.policyNumber).ToList();
            }
            // Bills are ordered by premiumDueDate parsed as dd/MM/yyyy with the current culture. A
            // blank date sorts as the current time, so it lands after past due dates and before
            // future ones. A non-blank value in any other format throws FormatException here.
            var bills = billExResponse.policyList.OrderBy(p => !string.IsNullOrWhiteSpace(p.premiumDueDate) ? DateTime.ParseExact(p.premiumDueDate, "dd/MM/yyyy", null) : DateTime.Now).ToList();

            response.Invoices = new List<InvoiceData>();

            string labelPolicy = GetBillerLocalText(BillerLocalEnum.PolicyNumber);
            string labelAmount = GetBillerLocalText(BillerLocalEnum.Amount);
            string labelFee = GetBillerLocalText(BillerLocalEnum.Fee);
            string labelBalance = GetBillerLocalText(BillerLocalEnum.Balance);
            string labelMaxAllowedAmount = GetBillerLocalText(BillerLocalEnum.MaxAllowedAmount);
            string labelClientNumber = GetBillerLocalText(BillerLocalEnum.ClientNumber);
            string labelPolicyCurrency = GetBillerLocalText(BillerLocalEnum.PolicyCurrency);
            string labelAgentNumber = GetBillerLocalText(BillerLocalEnum.AgentNumber);

            // Each bill becomes at most one invoice. Because of the sort, the loop visits bills
            // from earliest to latest due date.
            foreach (var bill in bills)
            {
                // Duplicate policy numbers are skipped, so the earliest-due entry for a policy is
                // the one kept.
                if (response.Invoices.Any(i => i.InvoiceNo == bill.policyNumber))
                    continue;

                // Once nine invoices exist, Count > 8 skips every remaining bill. Inquiries
                // therefore return at most nine invoices, and TotalCount can never exceed nine.
                if (response.Invoices.Count > 8)
                    continue;

                var invoice = new InvoiceData
                {
                    InvoiceNo = bill.policyNumber,
                    Currency = bill.currency,
                    Title = $"{bill.policyNumber} {bill.currency}"
                };

                // Every bill's display starts with client, policy, currency and agent pairs, in
                // that order, before the pricing pairs are appended.
                invoice.DisplayData = $"{labelClientNumber}|{bill.clientID}|{labelPolicy}|{bill.policyNumber}|{labelPolicyCurrency}|{bill.currency}|{labelAgentNumber}|{bill.agentNumber}|";

                // Non-pension (NP) bills are fixed premiums due on a given date.
                if (pensionFlag == GarvirelPensionEnum.NP)
                {
                    string labelDueDate = GetBillerLocalText(BillerLocalEnum.DueDate);

                    // For NP bills, premiumAmountDue must be numeric and premiumDueDate must be in
                    // dd/MM/yyyy form, or Convert and ParseExact throw.
                    invoice.Amount = Convert.ToDecimal(bill.premiumAmountDue);
                    invoice.DueDate = DateTime.ParseExact(bill.premiumDueDate, "dd/MM/yyyy", null);
                    invoice.AllowPartialPayment = false;
                    // The displayed amount is written before any fee is added, so it shows the
                    // premium alone, for example "Due Date|31/10/2019|Amount|500.00|".
                    invoice.DisplayData += $"{labelDueDate}|{invoice.DueDate:dd/MM/yyyy}|{labelAmount}|{invoice.Amount:0.00}|";

                    // A non-blank notification fee is added to Amount and shown as its own pair. A
                    // 500 premium with a 20 fee gives Amount 520 while the display still reads
                    // 500.00 and 20.00.
                    if (!string.IsNullOrWhiteSpace(bill.customerNotificationFees))
                    {
                        decimal fees = Convert.ToDecimal(bill.customerNotificationFees);
                        invoice.Amount += fees;
                        invoice.DisplayData += $"{labelFee}|{fees:0.00}|";
                    }

                    // TimeSpan.Days counts whole days only. Due 1 January with now at 2 March
                    // 10:00 in a non-leap year gives 60 days, which is not flagged; on 3 March the
                    // count is 61 and ValidationMsg is set, though the invoice is still listed.
                    if ((DateTime.Now - invoice.DueDate).Days > 60)
                    {
                        invoice.ValidationMsg = GetBillerLocalText(BillerLocalEnum.OverdueInstallmentsErr);
                    }
                }
                else
                {
                    // Pension (P) bills have no fixed premium. Amount is the yearly allowance
                    // totalAmtAllowedForYr, partial payments are allowed, and the due date is the
                    // time of the inquiry.
                    invoice.Amount = Convert.ToDecimal(bill.totalAmtAllowedForYr);
                    invoice.DueDate = DateTime.Now;
                    invoice.AllowPartialPayment = true;
                    // The displayed balance stays 0 when depositeAmtTillDate is blank.
                    decimal depositeAmt = 0;
                    if (!string.IsNullOrWhiteSpace(bill.depositeAmtCurrentYr))
                    {
                        Convert.ToDecimal(bill.depositeAmtCurrentYr);
                    }
                    // The balance shown is the deposit total to date, parsed from
                    // depositeAmtTillDate.
                    if (!string.IsNullOrWhiteSpace(bill.depositeAmtTillDate))
                    {
                        depositeAmt = Convert.ToDecimal(bill.depositeAmtTillDate);
                    }

                    // This appends, for example, "Balance|10000.00|Max Allowed|50000.00|".
                    invoice.DisplayData += $"{labelBalance}|{depositeAmt:0.00}|{labelMaxAllowedAmount}|{invoice.Amount:0.00}|";
                }

                // A foreign currency sets ValidationMsg after the overdue check, so it replaces
                // any overdue message on the same invoice.
                if (!bill.currency.Equals(INVConstants.DefaultCurrency, StringComparison.InvariantCultureIgnoreCase))
                {
                    invoice.ValidationMsg = GetBillerLocalText(BillerLocalEnum.ForeignCurrencyErr);
                }

                response.Invoices.Add(invoice);
            }

            // Business rules apply only to the invoice whose number equals request.InvoiceNumber.
            // The search covers all listed invoices, up to nine, before paging.
            if (request.ApplyBusinessRoles)
            {
                var matchedInvoice = response.Invoices.FirstOrDefault(i => i.InvoiceNo == request.InvoiceNumber);
                // If no listed policy matches the requested number, the request is rejected as
                // already paid.
                if (matchedInvoice == null)
                    throw new InvoiceCloudException(ErrorMessagesEnum.InvoicePaid);

                if (!matchedInvoice.Currency.Equals(INVConstants.DefaultCurrency, StringComparison.InvariantCultureIgnoreCase))
                    throw new InvoiceCloudException(GetBillerLocalText(BillerLocalEnum.ForeignCurrencyErr));

                // NP invoices must not be more than 60 whole days overdue and must be paid
                // exactly. The amount compared is the premium plus any fee, so 520 in the earlier
                // example.
                if (pensionFlag == GarvirelPensionEnum.NP)
                {
                    if ((DateTime.Now - matchedInvoice.DueDate).Days > 60)
                    {
                        throw new InvoiceCloudException(GetBillerLocalText(BillerLocalEnum.OverdueInstallmentsErr));
                    }

                    if (request.Amount > matchedInvoice.Amount)
                    {
                        throw new InvoiceCloudException(ErrorMessagesEnum.OverPayment);
                    }
                    else if (request.Amount < matchedInvoice.Amount)
                    {
                        throw new InvoiceCloudException(ErrorMessagesEnum.PartialPayment);
                    }
                }
                else if (request.Amount > matchedInvoice.Amount)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.OverPayment);
                }
            }

            // An empty bill list is rejected as paid. This check runs after the business rules,
            // and no account is created when it fails.
            if (!bills.Any())
                throw new InvoiceCloudException(ErrorMessagesEnum.InvoicePaid);

            // The account name comes from the earliest-due bill.
            string accountName = bills.First().policyOwnerName;

            // The account is keyed by client number, not policy number, so every policy of a
            // client shares one account row.
            Account account = DbContext.Accounts.FirstOrDefault(f => f.ReferenceNumber1 == refNumber1 &&
                                                                     f.TenantId == SelectedBiller.TenantId &&
                                                                     !f.IsDeleted);

            // A missing account is created and saved immediately, just as in the proposal inquiry.
            if (account == null)
            {
                account = new Account
                {
                    CreationTime = DateTime.Now,
                    CreatorUserId = SelectedBiller.CreatorUserId,
                    IsDeleted = false,
                    Name = accountName,
                    ReferenceNumber1 = refNumber1,
                    TenantId = SelectedBiller.TenantId.GetValueOrDefault()
                };
                DbContext.Accounts.Add(account);
                DbContext.SaveChanges();
            }

            // TotalCount is set before paging, so it reports the full list size, nine at most,
            // while Invoices holds only the requested page.
            response.AccountName = accountName;
            response.Reference1 = refNumber1;
            response.TotalCount = response.Invoices.Count;

            // Pages are numbered from 1. CurrentPage 2 with PageSize 4 skips four and returns
            // invoices five to eight. A page of 0 or less gives a non-positive Skip, which
            // Enumerable.Skip treats as skipping nothing.
            response.Invoices = response.Invoices.Skip((request.CurrentPage - 1) * request.PageSize).Take(request.PageSize).ToList();
        }

        #endregion

        #region Notify

        /// <summary>
        /// Entry point for payment notifications. It has the same ServiceId precondition and the
        /// same Proposals-versus-policy split as Inquire.
        /// </summary>
        public override AdapterNotifyRes Notify(AdapterNotifyReq request)
        {
            AdapterNotifyRes response = new AdapterNotifyRes();
            GarvirelExternalServices exService = (GarvirelExternalServices)Convert.ToInt32(SelectedBiller.Services.FirstOrDefault(s => s.Id == request.ServiceId).ExternalServiceId);

            if (exService == GarvirelExternalServices.Proposals)
            {
                PayProposal(request, response);
            }
            else
            {
                PayPolicy(request, response, exService);
            }

            return response;
        }

        /// <summary>
        /// Checks a proposal payment, then records a paid invoice, its payment and a receipt for
        /// the case number.
        /// </summary>
        private void PayProposal(AdapterNotifyReq request, AdapterNotifyRes response)
        {
            // The case number is resolved exactly as in the inquiry, so the notification must
            // carry the same field or invoice number.
            string caseNumber = GetFieldValue(request.ServiceId, request.Fields, FieldsEnum.BusinessCaseNo);
            if (string.IsNullOrWhiteSpace(caseNumber))
                caseNumber = request.InvoiceNumber;
            var proposalRequest = new RetrievePremiumRequest()
            {
                CaseNo = caseNumber
            };

            // The proposal is loaded the same way as during the inquiry, so the amount checked
            // here matches what the inquiry displayed.
            RetrievePremiumResponse proposal = new RetrievePremiumResponse();
            if (caseNumber == "77700000623")
            {
                proposal = JsonConvert.DeserializeObject<RetrievePremiumResponse>(@"{'agentNumber':'AG102030','productId':'777','productName':'DALLAVIK Investment & Care','sumAssured':'20000','lifeAssuredName':'Sample Owner One','businessCaseNo':'BC77700000623','policyOwnerName':'Sample Owner One','proposalReceivedDate':'04/03/2019','premiumAmountDue':'144.09','policyStartDate':'01/03/2019','premiumFrequency':'Monthly','currency':'EGP','maturityAge':'60','regionId':'050','annuityTerm':'','responseCode':'200','status':'SUCCESS','message':'SUCCESS'}");
            }
            else if (caseNumber == "77700000621")
            {
                proposal = JsonConvert.DeserializeObject<RetrievePremiumResponse>(@"{'agentNumber':'AG102030','productId':'400','productName':'DALLAVIK Investment & Care','sumAssured':'100000','lifeAssuredName':'Sample Owner Two  ','businessCaseNo':'BC77700000621','policyOwnerName':'Sample Owner Two ','proposalReceivedDate':'04/03/2019','premiumAmountDue':'708.46','policyStartDate':'01/03/2019','premiumFrequency':'Monthly','currency':'EGP','maturityAge':'60','regionId':'050','annuityTerm':'','responseCode':'200','status':'SUCCESS','message':'SUCCESS'}");
            }

            // Here a foreign currency always blocks the payment, whatever ApplyBusinessRoles says.
            if (!proposal.currency.Equals(INVConstants.DefaultCurrency, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new InvoiceCloudException(GetBillerLocalText(BillerLocalEnum.ForeignCurrencyErr));
            }

            // The payment must equal premiumAmountDue exactly. All checks come before any database
            // change, so a rejected payment adds nothing to the context.
            if (request.Amount > Convert.ToDecimal(proposal.premiumAmountDue))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.OverPayment);
            }
            else if (request.Amount < Convert.ToDecimal(proposal.premiumAmountDue))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.PartialPayment);
            }

            // An existing account is reused. A new one is only added to the context here and gets
            // saved with the invoice by the single SaveChanges at the end.
            Account account = DbContext.Accounts.FirstOrDefault(f => f.ReferenceNumber1 == caseNumber &&
                                                                     f.TenantId == SelectedBiller.TenantId &&
                                                                     !f.IsDeleted);

            if (account == null)
            {
                account = new Account
                {
                    CreationTime = DateTime.Now,
                    CreatorUserId = SelectedBiller.CreatorUserId,
                    IsDeleted = false,
                    Name = proposal.policyOwnerName,
                    ReferenceNumber1 = caseNumber,
                    TenantId = SelectedBiller.TenantId.GetValueOrDefault()
                };
                DbContext.Accounts.Add(account);
            }

            // The invoice currency is looked up by the default currency name, which the earlier
            // check has already required the proposal to use.
            Currency currency = DbContext.Currencies.FirstOrDefault(x => x.Name == INVConstants.DefaultCurrency);

            // The invoice number joins the biller id, the account id and the minutes, seconds and
            // hundredths of now. For example, biller 12, account 345 at 07:09.42 gives
            // "12345070942", which Convert.ToInt64 turns into 12345070942; a string too long for a
            // long throws OverflowException.
            string invNumber = $"{SelectedBiller.Id}{account.Id}{DateTime.Now:mmssff}";
            // The invoice is born paid: Amount and AmountPaid are both the paid amount, and it
            // expires at creation.
            Invoice invoice = new Invoice
            {
                Account = account,
                Amount = request.Amount,
                AmountPaid = request.Amount,
                Biller = SelectedBiller,
                CreationTime = DateTime.Now,
                Currency = currency,
                IssueDate = DateTime.Now,
                Number = Convert.ToInt64(invNumber),
                Status = (int)InvoiceStatusEnum.Paid,
                ExpireDate = DateTime.Now,
                TenantId = SelectedBiller.TenantId.GetValueOrDefault(),
                CreatorUserId = SelectedBiller.CreatorUserId
            };

            //Payment
            Payment payment = CreatePayment(request, invoice, request.Amount, string.Empty, string.Empty);

            // The user name sent with the payment request comes from system configuration.
            string merchantUsername = SysConfigurationManager.GetConfParameterValue(AppCofigurationsConstants.GarvirelNotifyUserName);
            string bankcode = SysConfigurationManager.GetConfParameterValue(AppCofigurationsConstants.GarvirelNotifyBankCode);

            // paymentDate uses yyyy-MM-dd. paidAmount is the decimal's ToString under the current
            // culture.
            var paymentRequest = new ProposalPaymentRequest()
            {
                userName = merchantUsername,
                paymentMethod = "A",
                caseNumber = caseNumber,
                paymentDate = DateTime.Now.ToString("yyyy-MM-dd"),
                paidAmount = request.Amount.ToString(),
                terminalId = request.TerminalId
            };
            // CcModes values are sent as their numeric form through ToString("D"). For cards, the
            // reference is the NetworkReferenceNumber that CreatePayment has just copied from
            // TransactionRefNo, so CreatePayment must run before this switch.
            switch (request.PaymentMethod)
            {
                case InvoicePaymentMethod.Card:
                    paymentRequest.ccMode = CcModes.AgentsMposNonCash.ToString("D");
                    paymentRequest.referenceNumber = payment.NetworkReferenceNumber;
                    break;
                // Every method other than Card is treated as cash, with the invoice number as its
                // reference.
                default:
                    paymentRequest.ccMode = CcModes.AgentsMposCash.ToString("D");
                    paymentRequest.referenceNumber = invoice.Number.ToString();

                    // Only non-card payments get an SMS receipt. It is built from the English
                    // pattern, whose placeholders take biller name, merchant id, amount with
                    // currency, time and invoice number, in that order. No pattern means no SMS.
                    string smsReceiptPattern = GetBillerLocalText(BillerLocalEnum.ResponseMessage, INVLang.En.ToString());
                    if (!string.IsNullOrWhiteSpace(smsReceiptPattern))
                    {
                        string now = DateTime.Now.ToString("HH:mm dd-MM-yyy");
                        // N2 adds group separators and two decimals under the current culture, for
                        // example 1234.5 becomes "1,234.50", and the currency code follows with no
                        // space.
                        string paidAmountWithCurrency = $"{request.Amount:N2}{proposal.currency}";
                        response.SMSReceipt = string.Format(smsReceiptPattern, SelectedBiller.Name, SelectedBiller.MerchantId,
                            paidAmountWithCurrency, now, invNumber);
                    }
                    break;
            }

            var receiptResponse = new ProposalPaymentResponse { receiptNumber = "1234" };

            //Compose Receipt
            string receipExtraInfo = string.Empty;
            string receipExtraInfoAr = string.Empty;
            // Receipt rows and the two extra-information strings are produced together; the
            // strings come back through the out parameters.
            List<AccountPaymentDetails> receiptData = ComposeProposalReceiptData(request.Amount, proposal, out receipExtraInfo, out receipExtraInfoAr);

            // The receipt number becomes the payment's trace number.
            payment.TraceNumber = receiptResponse.receiptNumber;
            // The invoice and its payment get the same English and Arabic extra-information
            // strings.
            payment.ExtraInformation = invoice.ExtraInformation = receipExtraInfo;
            payment.ExtraInformationAr = invoice.ExtraInformationAr = receipExtraInfoAr;

            // The payment is attached through invoice.Payments, so one SaveChanges stores the new
            // account if any, the invoice and the payment together.
            invoice.Payments.Add(payment);
            DbContext.Invoices.Add(invoice);
            DbContext.SaveChanges();

            // Both reference fields return the generated invoice number. The receipt rows are
            // returned as JSON in ExtraInformation.
            response.ReferenceNumber = response.InvoiceNumber = invoice.Number.ToString();
            response.ExtraInformation = JsonConvert.SerializeObject(receiptData);
        }

        /// <summary>
        /// Checks a policy payment against the earliest-due matching bill, then records a paid
        /// invoice, its payment and a receipt.
        /// </summary>
        private void PayPolicy(AdapterNotifyReq request, AdapterNotifyRes response, GarvirelExternalServices exService)
        {
            string refNumber1 = GetFieldValue(request.ServiceId, request.Fields, FieldsEnum.ReferenceNumber1);
            string policyNo = GetFieldValue(request.ServiceId, request.Fields, FieldsEnum.PolicyNumber);
            if (string.IsNullOrWhiteSpace(policyNo))
                policyNo = request.InvoiceNumber;
            // The flag comes from the same mapping the inquiry used, so pricing rules match what
            // was displayed.
            GarvirelPensionEnum pensionFlag = GetPensionFlag(exService);
            var billExRequest = new BillEnquiryRequest()
            {
                pensionFlag = pensionFlag.ToString(),
                clientNumber = refNumber1,
                policyNumber = policyNo
            };

            // As in the inquiry, the bill list is replaced by fixed JSON only for the two client
            // numbers below.
            BillEnquiryResponse billExResponse = new BillEnquiryResponse();
            if (billExRequest.clientNumber == "50000746")
            {
                billExResponse = JsonConvert.DeserializeObject<BillEnquiryResponse>(@"{'validationResult':null,'policyList':[{'agentNumber':'60000022','clientID':'50000746','productID':'106','productName':'DALLAVIK Protection (EGP)         ','sumAssured':'30000','depositeAmtTillDate':'','depositeAmtCurrentYr':'','totalAmtAllowedForYr':'','lifeAssuredName':'Test Client Three','policyNumber':'00001143','policyOwnerName':'Test Client Three','policyStatus':'IF','proposalReceivedDate':'31/10/2018','uniqueNumber':'0000114331102019','premiumDueDate':'31/10/2019','premiumAmountDue':'565.46','customerNotificationFees':'','policyStartDate':'31/10/2018','policyEndDate':'31/10/2028','lastPaidAmount':'565.46','lastPaidDate':'31/10/2019','premiumFrequency':'01','currency':'EGP','annuityTerm':'10','maturityAge':'66','regionId':'50'},{'agentNumber':'60000023','clientID':'50000746','productID':'106','productName':'DALLAVIK Protection (EGP)         ','sumAssured':'30000','depositeAmtTillDate':'','depositeAmtCurrentYr':'','totalAmtAllowedForYr':'','lifeAssuredName':'Test Client Three','policyNumber':'00001157','policyOwnerName':'Test Client Three','policyStatus':'IF','proposalReceivedDate':'23/10/2018','uniqueNumber':'0000115723102019','premiumDueDate':'23/10/2019','premiumAmountDue':'565.46','customerNotificationFees':'','policyStartDate':'23/10/2018','policyEndDate':'23/10/2028','lastPaidAmount':'565.46','lastPaidDate':'23/10/2019','premiumFrequency':'01','currency':'EGP','annuityTerm':'10','maturityAge':'66','regionId':'50'},{'agentNumber':'60000023','clientID':'50000746','productID':'106','productName':'DALLAVIK Protection (EGP)         ','sumAssured':'30000','depositeAmtTillDate':'','depositeAmtCurrentYr':'','totalAmtAllowedForYr':'','lifeAssuredName':'Test Client Three','policyNumber':'00001170','policyOwnerName':'Test Client Three','policyStatus':'IF','proposalReceivedDate':'25/10/2018','uniqueNumber':'0000117025102019','premiumDueDate':'25/10/2019','premiumAmountDue':'565.46','customerNotificationFees':'','policyStartDate':'25/10/2018','policyEndDate':'25/10/2028','lastPaidAmount':'565.46','lastPaidDate':'25/10/2019','premiumFrequency':'01','currency':'EGP','annuityTerm':'10','maturityAge':'66','regionId':'50'}],'responseCode':'200','status':'SUCCESS','message':null}");
            }
            else if (billExRequest.clientNumber == "50000760")
            {
                billExResponse = JsonConvert.DeserializeObject<BillEnquiryResponse>(@"{'validationResult':null,'policyList':[{'agentNumber':'60000023','clientID':'50000760','productID':'400','productName':'DALLAVIK New Pension (EGP)        ','sumAssured':'800.68','depositeAmtTillDate':'16979','depositeAmtCurrentYr':'16979','totalAmtAllowedForYr':'33021','lifeAssuredName':'Sample Client Four','policyNumber':'00001206','policyOwnerName':'Sample Client Four','policyStatus':'IF','proposalReceivedDate':'05/05/2017','uniqueNumber':'00001206','premiumDueDate':'','premiumAmountDue':'','customerNotificationFees':'','policyStartDate':'05/05/2017','policyEndDate':'05/05/2039','lastPaidAmount':'1000','lastPaidDate':'02/03/2019','premiumFrequency':'00','currency':'EGP','annuityTerm':'10','maturityAge':'50','regionId':'50'},{'agentNumber':'60000023','clientID':'50000760','productID':'400','productName':'DALLAVIK New Pension (EGP)        ','sumAssured':'800.68','depositeAmtTillDate':'10000','depositeAmtCurrentYr':'5000','totalAmtAllowedForYr':'50000','lifeAssuredName':'Sample Client Four','policyNumber':'00001207','policyOwnerName':'Sample Client Four','policyStatus':'IF','proposalReceivedDate':'01/06/2018','uniqueNumber':'00001207','premiumDueDate':'','premiumAmountDue':'','customerNotificationFees':'','policyStartDate':'01/06/2018','policyEndDate':'05/05/2039','lastPaidAmount':'1000','lastPaidDate':'02/03/2019','premiumFrequency':'00','currency':'EGP','annuityTerm':'10','maturityAge':'50','regionId':'50'}],'responseCode':'200','status':'SUCCESS','message':null}");
            }


            // With a policy number, only that policy is eligible for payment.
            if (!string.IsNullOrWhiteSpace(billExRequest.policyNumber))
            {
                billExResponse.policyList = billExResponse.policyList.Where(p => p.policyNumber == billExRequest.policyNumber).ToList();
            }
            // The earliest-due bill is paid, using the same ordering as the inquiry. When no
            // policy number is given, this is the client's earliest-due policy.
            var policy = billExResponse.policyList.OrderBy(p => !string.IsNullOrWhiteSpace(p.premiumDueDate) ? DateTime.ParseExact(p.premiumDueDate, "dd/MM/yyyy", null) : DateTime.Now).FirstOrDefault();
            // No eligible bill means the payment is refused as already paid.
            if (policy == null)
                throw new InvoiceCloudException(ErrorMessagesEnum.InvoicePaid);

            // A foreign currency always blocks the payment.
            if (!policy.currency.Equals(INVConstants.DefaultCurrency, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new InvoiceCloudException(GetBillerLocalText(BillerLocalEnum.ForeignCurrencyErr));
            }

            // The defaults suit pension payments: the invoice total is whatever is paid, there is
            // no fee, and the due date is now. The NP branch overrides all three.
            decimal total = request.Amount;
            decimal fees = 0;
            DateTime dueDate = DateTime.Now;
            if (pensionFlag == GarvirelPensionEnum.NP)
            {
                // For NP bills, premiumDueDate must be a dd/MM/yyyy date. The overdue check uses
                // whole days, so 61 days past due throws and 60 passes.
                DateTime payDueDate = DateTime.ParseExact(policy.premiumDueDate, "dd/MM/yyyy", null);
                TimeSpan dayDiff = DateTime.Now - payDueDate;
                if (dayDiff.Days > 60)
                {
                    throw new InvoiceCloudException(GetBillerLocalText(BillerLocalEnum.OverdueInstallmentsErr));
                }

                // total keeps the premium alone while fees is tracked separately. With a 500
                // premium and a 20 fee, only a payment of exactly 520 passes.
                total = Convert.ToDecimal(policy.premiumAmountDue);
                if (!string.IsNullOrWhiteSpace(policy.customerNotificationFees))
                {
                    fees = Convert.ToDecimal(policy.customerNotificationFees);
                }

                decimal invtotal = total + fees;
                if (request.Amount > invtotal)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.OverPayment);
                }
                else if (request.Amount < invtotal)
                {
                    throw new InvoiceCloudException(ErrorMessagesEnum.PartialPayment);
                }

                // The parsed due date becomes the invoice's ExpireDate.
                dueDate = !string.IsNullOrWhiteSpace(policy.premiumDueDate) ? DateTime.ParseExact(policy.premiumDueDate, "dd/MM/yyyy", null) : DateTime.Now;
            }
            else if (request.Amount > Convert.ToDecimal(policy.totalAmtAllowedForYr))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.OverPayment);
            }

            // The account is keyed by client number, as in the inquiry.
            Account account = DbContext.Accounts.FirstOrDefault(f => f.ReferenceNumber1 == refNumber1 &&
                                                                     f.TenantId == SelectedBiller.TenantId &&
                                                                     !f.IsDeleted);

            // A new account is only added to the context here and is saved together with the
            // invoice at the end.
            if (account == null)
            {
                account = new Account
                {
                    CreationTime = DateTime.Now,
                    CreatorUserId = SelectedBiller.CreatorUserId,
                    IsDeleted = false,
                    Name = policy.policyOwnerName,
                    ReferenceNumber1 = refNumber1,
                    TenantId = SelectedBiller.TenantId.GetValueOrDefault()
                };
                DbContext.Accounts.Add(account);
            }

            Currency currency = DbContext.Currencies.FirstOrDefault(x => x.Name == INVConstants.DefaultCurrency);

            // Same invoice-number scheme as for proposals: biller id, account id, then mmssff of
            // now.
            string invNumber = $"{SelectedBiller.Id}{account.Id}{DateTime.Now:mmssff}";
            // Amount holds the premium without the fee for NP, or the paid amount for P, and
            // AdditionalFees holds the fee. In the 500 + 20 example, Amount is 500, AdditionalFees
            // 20 and AmountPaid 520.
            Invoice invoice = new Invoice
            {
                Account = account,
                Amount = total,
                AmountPaid = request.Amount,
                AdditionalFees = fees,
                Biller = SelectedBiller,
                CreationTime = DateTime.Now,
                Currency = currency,
                IssueDate = DateTime.Now,
                Number = Convert.ToInt64(invNumber),
                Status = (int)InvoiceStatusEnum.Paid,
                ExpireDate = dueDate,
                TenantId = SelectedBiller.TenantId.GetValueOrDefault(),
                CreatorUserId = SelectedBiller.CreatorUserId,
            };

            //Payment
            Payment payment = CreatePayment(request, invoice, request.Amount, string.Empty, string.Empty);

            string merchantUsername = SysConfigurationManager.GetConfParameterValue(AppCofigurationsConstants.GarvirelNotifyUserName);
            string bankcode = SysConfigurationManager.GetConfParameterValue(AppCofigurationsConstants.GarvirelNotifyBankCode);

            // receiptDate uses dd/MM/yyyy. originalAmount and notificationFee are sent as two
            // separate values rather than as one total.
            var paymentRequest = new PaymentReceiptRequest()
            {
                userName = merchantUsername,
                paymentType = "A",
                policyNumber = policyNo,
                receiptDate = DateTime.Now.ToString("dd/MM/yyyy"),
                originalAmount = total.ToString(),
                notificationFee = fees.ToString(),
                terminalId = request.TerminalId
            };
            // Same card-versus-cash rule as for proposals, carried in paymentApprovalNumber.
            switch (request.PaymentMethod)
            {
                case InvoicePaymentMethod.Card:
                    paymentRequest.ccMode = CcModes.AgentsMposNonCash.ToString("D");
                    paymentRequest.paymentApprovalNumber = payment.NetworkReferenceNumber;
                    break;
                default:
                    paymentRequest.ccMode = CcModes.AgentsMposCash.ToString("D");
                    paymentRequest.paymentApprovalNumber = invoice.Number.ToString();

                    // The SMS receipt is built only for non-card payments and only when an English
                    // pattern exists.
                    string smsReceiptPattern = GetBillerLocalText(BillerLocalEnum.ResponseMessage, INVLang.En.ToString());
                    if (!string.IsNullOrWhiteSpace(smsReceiptPattern))
                    {
                        string now = DateTime.Now.ToString("HH:mm dd-MM-yyy");
                        string paidAmountWithCurrency = $"{request.Amount:N2}{policy.currency}";
                        response.SMSReceipt = string.Format(smsReceiptPattern, SelectedBiller.Name, SelectedBiller.MerchantId,
                            paidAmountWithCurrency, now, invNumber);
                    }
                    break;
            }

            var receiptResponse = new PaymentReceiptResponse { receiptNumber = "763527" };

            //Compose Receipt
            string receipExtraInfo = string.Empty;
            string receipExtraInfoAr = string.Empty;
            // The receipt depends on the flag, the chosen bill and the account, which supplies the
            // name and client number.
            List<AccountPaymentDetails> receiptData = ComposeReceiptData(request.Amount, pensionFlag, policy, account, receiptResponse, out receipExtraInfo, out receipExtraInfoAr);

            // The trace number and extra information are set before the payment is attached and
            // saved.
            payment.TraceNumber = receiptResponse.receiptNumber;
            payment.ExtraInformation = invoice.ExtraInformation = receipExtraInfo;
            payment.ExtraInformationAr = invoice.ExtraInformationAr = receipExtraInfoAr;

            // One SaveChanges persists the new account if any, the invoice and the payment.
            invoice.Payments.Add(payment);
            DbContext.Invoices.Add(invoice);
            DbContext.SaveChanges();

            // Both references return the generated invoice number, and the receipt rows go back as
            // JSON.
            response.ReferenceNumber = response.InvoiceNumber = invoice.Number.ToString();
            response.ExtraInformation = JsonConvert.SerializeObject(receiptData);
        }

        /// <summary>
        /// Builds one AccountPaymentDetails whose rows are in the order added, each row holding
        /// either text in ServiceInfo or a figure in Amount, in English and Arabic. In the same
        /// pass it assembles a short summary string per language.
        /// </summary>
        private List<AccountPaymentDetails> ComposeReceiptData(decimal amount, GarvirelPensionEnum pensionFlag, PolicyBill bill, Account account, PaymentReceiptResponse paymentResponse, out string extraInformationEn, out string extraInformationAr)
        {
            // The out strings start empty so that each path below can append to them.
            extraInformationEn = string.Empty;
            extraInformationAr = string.Empty;
            var acctDetails = new AccountPaymentDetails
            {
                AccountName = account.Name,
                AccountNumber = account.ReferenceNumber1,
                Services = new List<ServicePaymentDetails>()
            };

            // Only P gets the pension heading. NP and any other value get the protection heading.
            if (pensionFlag == GarvirelPensionEnum.P)
            {
                extraInformationEn += GetBillerLocalText(BillerLocalEnum.PensionPolicy, INVLang.En.ToString());
                extraInformationAr += GetBillerLocalText(BillerLocalEnum.PensionPolicy, INVLang.Ar.ToString());
            }
            else
            {
                extraInformationEn += GetBillerLocalText(BillerLocalEnum.ProtectionPolicy, INVLang.En.ToString());
                extraInformationAr += GetBillerLocalText(BillerLocalEnum.ProtectionPolicy, INVLang.Ar.ToString());
            }

            string labelName = GetBillerLocalText(BillerLocalEnum.ClientName, INVLang.En.ToString());
            string labelNameAr = GetBillerLocalText(BillerLocalEnum.ClientName, INVLang.Ar.ToString());
            // The first two rows always show the account's name and client number.
            acctDetails.Services.Add(new ServicePaymentDetails { Service = labelName, ServiceAr = labelNameAr, ServiceInfo = account.Name });

            string labelClientNumber = GetBillerLocalText(BillerLocalEnum.ClientNumber, INVLang.En.ToString());
            string labelClientNumberAr = GetBillerLocalText(BillerLocalEnum.ClientNumber, INVLang.Ar.ToString());
            acctDetails.Services.Add(new ServicePaymentDetails { Service = labelClientNumber, ServiceAr = labelClientNumberAr, ServiceInfo = account.ReferenceNumber1 });

            string lablePolicyNo = GetBillerLocalText(BillerLocalEnum.PolicyNumber, INVLang.En.ToString());
            string lablePolicyNoAr = GetBillerLocalText(BillerLocalEnum.PolicyNumber, INVLang.Ar.ToString());
            acctDetails.Services.Add(new ServicePaymentDetails { Service = lablePolicyNo, ServiceAr = lablePolicyNoAr, ServiceInfo = bill.policyNumber });
            // The summary becomes "<heading> | <policy label> : <policy no> | <agent label> :
            // <agent no>", with the same numbers in both languages.
            extraInformationEn += $" | {lablePolicyNo} : {bill.policyNumber}";
            extraInformationAr += $" | {lablePolicyNoAr} : {bill.policyNumber}";

            string labelPolicyCurrency = GetBillerLocalText(BillerLocalEnum.PolicyCurrency, INVLang.En.ToString());
            string labelPolicyCurrencyAr = GetBillerLocalText(BillerLocalEnum.PolicyCurrency, INVLang.Ar.ToString());
            acctDetails.Services.Add(new ServicePaymentDetails { Service = labelPolicyCurrency, ServiceAr = labelPolicyCurrencyAr, ServiceInfo = bill.currency });

            string labelAgentNumber = GetBillerLocalText(BillerLocalEnum.AgentNumber, INVLang.En.ToString());
            string labelAgentNumberAr = GetBillerLocalText(BillerLocalEnum.AgentNumber, INVLang.Ar.ToString());
            acctDetails.Services.Add(new ServicePaymentDetails { Service = labelAgentNumber, ServiceAr = labelAgentNumberAr, ServiceInfo = bill.agentNumber });
            extraInformationEn += $" | {labelAgentNumber} : {bill.agentNumber}";
            extraInformationAr += $" | {labelAgentNumberAr} : {bill.agentNumber}";

            // NP receipts list the raw due-date string, the premium, and the fee when there is
            // one.
            if (pensionFlag == GarvirelPensionEnum.NP)
            {
                string labelDueDate = GetBillerLocalText(BillerLocalEnum.DueDate, INVLang.En.ToString());
                string labelDueDateAr = GetBillerLocalText(BillerLocalEnum.DueDate, INVLang.Ar.ToString());
                acctDetails.Services.Add(new ServicePaymentDetails { Service = labelDueDate, ServiceAr = labelDueDateAr, ServiceInfo = bill.premiumDueDate });

                string labelAmount = GetBillerLocalText(BillerLocalEnum.Amount, INVLang.En.ToString());
                string labelAmountAr = GetBillerLocalText(BillerLocalEnum.Amount, INVLang.Ar.ToString());
                acctDetails.Services.Add(new ServicePaymentDetails { Service = labelAmount, ServiceAr = labelAmountAr, Amount = Convert.ToDecimal(bill.premiumAmountDue) });

                if (!string.IsNullOrWhiteSpace(bill.customerNotificationFees))
                {
                    string labelFee = GetBillerLocalText(BillerLocalEnum.Fee, INVLang.En.ToString());
                    string labelFeeAr = GetBillerLocalText(BillerLocalEnum.Fee, INVLang.Ar.ToString());
                    acctDetails.Services.Add(new ServicePaymentDetails { Service = labelFee, ServiceAr = labelFeeAr, Amount = Convert.ToDecimal(bill.customerNotificationFees) });
                }
            }
            else
            {
                // P receipts show the amount just paid, the new paid balance and the limit left
                // after this payment. With 10000 deposited, a 50000 allowance and 2000 paid, they
                // show 2000, 12000 and 48000. Both source fields must be numeric.
                string labelAmount = GetBillerLocalText(BillerLocalEnum.UnitSinglePremium, INVLang.En.ToString());
                string labelAmountAr = GetBillerLocalText(BillerLocalEnum.UnitSinglePremium, INVLang.Ar.ToString());
                acctDetails.Services.Add(new ServicePaymentDetails { Service = labelAmount, ServiceAr = labelAmountAr, Amount = amount });

                string labelBalance = GetBillerLocalText(BillerLocalEnum.PaidBalance, INVLang.En.ToString());
                string labelBalanceAr = GetBillerLocalText(BillerLocalEnum.PaidBalance, INVLang.Ar.ToString());
                acctDetails.Services.Add(new ServicePaymentDetails { Service = labelBalance, ServiceAr = labelBalanceAr, Amount = Convert.ToDecimal(bill.depositeAmtTillDate) + amount });

                string labelMaxAmount = GetBillerLocalText(BillerLocalEnum.MaxPaymentLimit, INVLang.En.ToString());
                string labelMaxAmountAr = GetBillerLocalText(BillerLocalEnum.MaxPaymentLimit, INVLang.Ar.ToString());
                acctDetails.Services.Add(new ServicePaymentDetails { Service = labelMaxAmount, ServiceAr = labelMaxAmountAr, Amount = Convert.ToDecimal(bill.totalAmtAllowedForYr) - amount });
            }

            // The list always holds exactly one account entry.
            return new List<AccountPaymentDetails>() { acctDetails };
        }
        /// <summary>
        /// Proposal receipt with no policy-type heading, so both summary strings begin with " | ".
        /// </summary>
        private List<AccountPaymentDetails> ComposeProposalReceiptData(decimal amount, RetrievePremiumResponse proposal, out string extraInformationEn, out string extraInformationAr)
        {
            extraInformationEn = string.Empty;
            extraInformationAr = string.Empty;
            // Only the owner name is set on the entry; no account number is filled in.
            var acctDetails = new AccountPaymentDetails
            {
                AccountName = proposal.policyOwnerName,
                Services = new List<ServicePaymentDetails>()
            };

            string labelName = GetBillerLocalText(BillerLocalEnum.ClientName, INVLang.En.ToString());
            string labelNameAr = GetBillerLocalText(BillerLocalEnum.ClientName, INVLang.Ar.ToString());
            acctDetails.Services.Add(new ServicePaymentDetails { Service = labelName, ServiceAr = labelNameAr, ServiceInfo = proposal.policyOwnerName });

            string labelBusinessCaseNo = GetBillerLocalText(BillerLocalEnum.BusinessCaseNo, INVLang.En.ToString());
            string labelBusinessCaseNoAr = GetBillerLocalText(BillerLocalEnum.BusinessCaseNo, INVLang.Ar.ToString());
            acctDetails.Services.Add(new ServicePaymentDetails { Service = labelBusinessCaseNo, ServiceAr = labelBusinessCaseNoAr, ServiceInfo = proposal.businessCaseNo });
            // The summary holds the business case number and the agent number.
            extraInformationEn += $" | {labelBusinessCaseNo} : {proposal.businessCaseNo}";
            extraInformationAr += $" | {labelBusinessCaseNoAr} : {proposal.businessCaseNo}";

            string labelPolicyCurrency = GetBillerLocalText(BillerLocalEnum.PolicyCurrency, INVLang.En.ToString());
            string labelPolicyCurrencyAr = GetBillerLocalText(BillerLocalEnum.PolicyCurrency, INVLang.Ar.ToString());
            acctDetails.Services.Add(new ServicePaymentDetails { Service = labelPolicyCurrency, ServiceAr = labelPolicyCurrencyAr, ServiceInfo = proposal.currency });

            string labelAgentNumber = GetBillerLocalText(BillerLocalEnum.AgentNumber, INVLang.En.ToString());
            string labelAgentNumberAr = GetBillerLocalText(BillerLocalEnum.AgentNumber, INVLang.Ar.ToString());
            acctDetails.Services.Add(new ServicePaymentDetails { Service = labelAgentNumber, ServiceAr = labelAgentNumberAr, ServiceInfo = proposal.agentNumber });
            extraInformationEn += $" | {labelAgentNumber} : {proposal.agentNumber}";
            extraInformationAr += $" | {labelAgentNumberAr} : {proposal.agentNumber}";

            // This follows the same lump-sum and monthly-annuity rule as the proposal inquiry
            // display, but adds the figure as an Amount row.
            if (proposal.productId == ((int)GarvirelSBProductsEnum.Lumpsum).ToString())
            {
                if (proposal.annuityTerm == ((int)GarvirelAnnuityTermEnum.LookupLumpsum).ToString() && !string.IsNullOrWhiteSpace(proposal.sumAssured))
                {
                    string labelLumpsumAmount = GetBillerLocalText(BillerLocalEnum.LumpsumAmount, INVLang.En.ToString());
                    string labelLumpsumAmountAr = GetBillerLocalText(BillerLocalEnum.LumpsumAmount, INVLang.Ar.ToString());
                    acctDetails.Services.Add(new ServicePaymentDetails { Service = labelLumpsumAmount, ServiceAr = labelLumpsumAmountAr, Amount = Convert.ToDecimal(proposal.sumAssured) });
                }
                else if (proposal.annuityTerm == ((int)GarvirelAnnuityTermEnum.LookupMonthlyAnnuity10).ToString() || 
                    proposal.annuityTerm == ((int)GarvirelAnnuityTermEnum.LookupMonthlyAnnuity15).ToString())
                {
                    if (!string.IsNullOrWhiteSpace(proposal.sumAssured))
                    {
                        string labelMonthlyAnnuity = GetBillerLocalText(BillerLocalEnum.MonthlyAnnuity, INVLang.En.ToString());
                        string labelMonthlyAnnuityAr = GetBillerLocalText(BillerLocalEnum.MonthlyAnnuity, INVLang.Ar.ToString());
                        acctDetails.Services.Add(new ServicePaymentDetails { Service = labelMonthlyAnnuity, ServiceAr = labelMonthlyAnnuityAr, Amount = Convert.ToDecimal(proposal.sumAssured) });
                    }
                }
            }

            // The list always holds exactly one entry.
            return new List<AccountPaymentDetails>() { acctDetails };
        }

        /// <summary>
        /// Creates an unsaved Payment that is linked to its invoice later through invoice.Payments.
        /// </summary>
        private Payment CreatePayment(AdapterNotifyReq request, Invoice invoice, decimal amount, string extraInfo, string extraInfoAr)
        {
            // Looks up the tenant's configured payment method by the request's method type. The
            // result is null when none is configured.
            PaymentMethod paymentMethod = DbContext.PaymentMethods.FirstOrDefault(x => x.Type == (int)request.PaymentMethod && x.TenantId == SelectedBiller.TenantId);
            // The currency is copied from the invoice, so the invoice must already have its
            // Currency set.
            Payment payment = new Payment
            {
                Amount = amount,
                CreationTime = DateTime.Now,
                Currency = invoice.Currency,
                IsDeleted = false,
                PaidDate = DateTime.Now,
                PaymentMethod = paymentMethod,
                CreatorUserId = SelectedBiller.CreatorUserId,
                TenantId = SelectedBiller.TenantId,
                ExtraInformation = extraInfo,
                ExtraInformationAr = extraInfoAr,
                TerminalId = request.TerminalId
            };

            // Card payments keep the PaySkyRefNo and transaction reference. Check and CreditCard
            // get a new GUID in "N" form, 32 hex digits with no hyphens, plus the cheque number.
            // Other methods leave both references unset.
            switch (request.PaymentMethod)
            {
                case InvoicePaymentMethod.Card:
                    payment.SystemReferenceNumber = request.PaySkyRefNo.ToString();
                    payment.NetworkReferenceNumber = request.TransactionRefNo;
                    break;
                case InvoicePaymentMethod.Check:
                case InvoicePaymentMethod.CreditCard:
                    payment.SystemReferenceNumber = Guid.NewGuid().ToString("N");
                    payment.NetworkReferenceNumber = request.CheqNum;
                    break;
                default:
                    break;
            }

            return payment;
        }

        /// <summary>
        /// Only PensionPolicy maps to P. The four lump-sum services listed and every other value,
        /// including unexpected ones, map to NP.
        /// </summary>
        private GarvirelPensionEnum GetPensionFlag(GarvirelExternalServices exServiceId)
        {
            switch (exServiceId)
            {
                //Lumpsum
                case GarvirelExternalServices.InvestmentNCare:
                case GarvirelExternalServices.RevivalInvestment:
                case GarvirelExternalServices.Saving:
                case GarvirelExternalServices.Education:
                    return GarvirelPensionEnum.NP;
                //Pension
                case GarvirelExternalServices.PensionPolicy:
                    return GarvirelPensionEnum.P;
                default:
                    return GarvirelPensionEnum.NP;
            }
        }

        #endregion
    }
}
