/*
 * Builds two kinds of output from transaction data: a UTF-8 CSV export of AMS search results, and
 * the view models behind the receipt and refund popups. The CSV is assembled from a header, a
 * column line, one line per result row and a footer of totals. It is then encoded with a
 * byte-order mark and returned as a file download. Both popups fetch the same receipt through
 * SecureExecute with TransactionManagementHelper.FetchReceipt. They run CheckDataAuth on the
 * receipt's bank, merchant, branch and terminal node before copying any field. A missing receipt
 * yields a model that is otherwise empty.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Common.Message.TerminalMessages;
using Common.Message.TransactionMessages;
using CommunicationHelper;
using Newtonsoft.Json;
using SOLRANEX.Utilities;
using Portal.Base;
using Portal.ViewModels;
using Telerik.Web.Mvc.UI;
using Common.Constants;

#endregion

namespace Portal.Controllers
{
    public partial class TransactionsController : BaseController
    {
    [AuthorizeRoles(UserAccount.LOCALMERCHANTROLENAME, UserAccount.AGGREGATORMERCHANTROLENAME,
        UserAccount.AGGREGATORACCOUNTROLENAME, UserAccount.BANKROLENAME, UserAccount.TERMINALROLENAME,
        UserAccount.MERCHANTBRANCHROLENAME, UserAccount.MERCHANTSUPERVISORROLENAME, UserAccount.BANKHELPDESK,
        UserAccount.BANKAUDITORROLENAME, UserAccount.ACCOUNTINGADMINROLENAME, UserAccount.BANKFINANCIALROLENAME)]
    private ActionResult GetDataForExportAMS(AMSTransactionReportModel model, SearchAMSTransactionReq searchReq,
        SearchAMSTransactionRes searchRes)
    {
        // Holds the header part only; footer lines and data rows go into separate builders, which
        // are joined into sbFinal further down.
        var sb = new System.Text.StringBuilder();

        #region Add Header

        sb.Append(Resources.PortalResource.TransactionManagementSystem);
        sb.AppendLine(string.Format("{0},{1}", "Operated by", searchRes.BankName));
        sb.AppendLine(string.Format("{0},{1}", "Transactions report on",
            "\"" + DateTime.Now.ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\""));
        // A merchant name and ID line is added only when the merchant fetch returns a merchant. A
        // positive MerchantRefID whose fetch comes back empty adds no merchant line at all.
        if (model.MerchantRefID > 0)
        {
            var fetchMerchantReq = new FetchMerchantReq {MerchantRefId = model.MerchantRefID.GetValueOrDefault()};
            var fetchMerchantRes = SecureExecute(MerchantManagementHelper.Instance.GetMerchant, fetchMerchantReq);
            if (fetchMerchantRes != null && fetchMerchantRes.Merchant != null)
            {
                sb.AppendLine(string.Format("{0},{1}", Resources.PortalResource.MerchantName,
                    fetchMerchantRes.Merchant.MerchantName.UnicodeSpecialCharacters()));
                sb.AppendLine(string.Format("{0},{1}", Resources.PortalResource.MerchantID,
                    Convert.ToString(fetchMerchantRes.Merchant.MerchantId)));
            }
        }
        else
        {
            sb.AppendLine(string.Format("{0},{1}", Resources.PortalResource.MerchantID, "All"));
        }

        // Dates are wrapped in double quotes because this weekday format contains a comma, which
        // would otherwise split the CSV field.
        if (searchReq.startDate.HasValue)
            sb.AppendLine(string.Format("{0},{1}", "Date From",
                "\"" + searchReq.startDate.Value.ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\""));

        if (searchReq.endDate.HasValue)
            sb.AppendLine(string.Format("{0},{1}", "Date To",
                "\"" + searchReq.endDate.Value.ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\""));

        // Matches the selected type id against the drop-down items by their string value. When
        // nothing matches, the Withdrawal type name is written instead.
        var transactionoption =
            model.TransactionTypeList.FirstOrDefault(p => p.Value == model.TransactionTypeId.ToString());
        if (transactionoption != null)
        {
            // This changes the item inside model.TransactionTypeList itself, so later readers of
            // that list also see "All" in place of the placeholder.
            if (transactionoption.Text == "Select...")
                transactionoption.Text = "All";
            sb.AppendLine(string.Format("{0},{1}", "Transaction Type", transactionoption.Text));
        }
        else
        {
            sb.AppendLine(string.Format("{0},{1}", "Transaction Type", Common.Constants.TransactionType.Withdrawal.GetName()));
        }

        if (searchReq.TrxnID.HasValue)
            sb.AppendLine(string.Format("{0},{1}", "Transaction Id", searchReq.TrxnID.Value.ToString()));

        #endregion

        #region Add Footer

        // Both totals are read from the first result row only, so they depend on that row carrying
        // the report-wide TotalNetAmount and TotalAmount. With no rows, both show 0.00.
        var sbFooter = new System.Text.StringBuilder();
        sbFooter.AppendLine(string.Format("{0},{1}", "Transaction Count", model.TransactionQueryResult.Count));
        // N2 inserts thousands separators, for example 1234567.5 becomes 1,234,567.50, so each
        // money value is quoted to keep its commas inside one CSV field.
        sbFooter.AppendLine(string.Format("{0},{1}", "Total (Net) amount",
            "\"" +
            string.Format("{0:N2}",
                model.TransactionQueryResult.FirstOrDefault() != null
                    ? ((decimal?) model.TransactionQueryResult.FirstOrDefault().TotalNetAmount).ConvertFromPiaster(
                        model.DecimalFraction)
                    : decimal.Zero) + "\""));
        sbFooter.AppendLine(string.Format("{0},{1}", "Total amount",
            "\"" +
            string.Format("{0:N2}",
                model.TransactionQueryResult.FirstOrDefault() != null
                    ? ((decimal?) model.TransactionQueryResult.FirstOrDefault().TotalAmount).ConvertFromPiaster(
                        model.DecimalFraction)
                    : decimal.Zero) + "\""));
        sbFooter.AppendLine(Resources.PortalResource.TransactionReportFooter);

        #endregion

        #region Add Details

        var sbFinal = new System.Text.StringBuilder();
        sbFinal.Append(sb);

        // Column order here must match the twelve placeholders in the row format strings below.
        sbFinal.AppendLine(
            "Date,Merchant,Type,CR_DR,Amount,Tips,Conv_Fees,Acq_Fees,MDR,Net_Amount,Consumer_Amount,Original_Trancation");

        // The Environment resource chooses between two near-identical projections. The CYDAREL
        // branch differs in three ways: it names rows with no TransactionTypeID as Withdrawal, it
        // passes TxnId through UnicodeSpecialCharacters, and it appends sbFooter.
        if (!(Resources.PortalResource.Environment.Equals("CYDAREL")))
        {
            // A deferred LINQ projection in which every money column is converted with
            // ConvertFromPiaster using model.DecimalFraction, formatted N2 and quoted. CRDRType 0
            // maps to DR and any other value to CR.
            var records = model.TransactionQueryResult.Select(t => new
            {
                Date = t.TrxnDate.HasValue
                    ? "\"" + t.TrxnDate.Value.ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\""
                    : string.Empty,
                Merchant = string.Format("{0}-{1}", t.MerchantID, t.MerchantName).UnicodeSpecialCharacters(),
                Type = t.TransactionType.UnicodeSpecialCharacters(),
                CR_DR = t.CRDRType == 0 ? "DR" : "CR",
                Amount = "\"" + string.Format("{0:N2}", ((decimal?) t.Amount).ConvertFromPiaster(model.DecimalFraction)) + "\"",
                Tips =
                    "\"" + string.Format("{0:N2}", ((decimal?) t.Tips).ConvertFromPiaster(model.DecimalFraction)) +
                    "\"",
                Conv_Fees =
                    "\"" + string.Format("{0:N2}", ((decimal?) t.ConvFees).ConvertFromPiaster(model.DecimalFraction)) +
                    "\"",
                Acq_Fees =
                    "\"" + string.Format("{0:N2}", ((decimal?) t.AcqFees).ConvertFromPiaster(model.DecimalFraction)) +
                    "\"",
                MDR = "\"" + string.Format("{0:N2}",
                          ((decimal?) t.MDRCalcValue).ConvertFromPiaster(model.DecimalFraction)) + "\"",
                Net_Amount =
                    "\"" + string.Format("{0:N2}", ((decimal?) t.NetAmount).ConvertFromPiaster(model.DecimalFraction)) +
                    "\"",
                Consumer_Amount = "\"" + string.Format("{0:N2}",
                                      ((decimal?) t.ConsumerAmount).ConvertFromPiaster(model.DecimalFraction)) +
                                  "\"",
                Original_Trancation =
                    string.Format("{0}", t.TxnId > 0 ? t.TxnId.ToString() : string.Empty)
            });

            // Any and ToList each enumerate the projection. With no rows, only the header and the
            // column line are written.
            if (records.Any())
            {
                var items = records.ToList();

                if (items.Count > 0)
                {
                    foreach (var record in items)
                    {
                        sbFinal.AppendLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}",
                            record.Date, record.Merchant, record.Type, record.CR_DR, record.Amount,
                            record.Tips, record.Conv_Fees, record.Acq_Fees, record.MDR, record.Net_Amount,
                            record.Consumer_Amount,
                            record.Original_Trancation));
                    }
                }
            }

            // GetBytes never emits a preamble by itself, so the BOM is prepended as a string to
            // mark the file as UTF-8 for spreadsheet tools. The second constructor argument makes
            // invalid characters throw rather than being replaced.
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true, true);
            string preamble = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble());
            // The file name uses HHmmss without colons, because colons are not allowed in file
            // names. AddUnicodeDisclaimer is applied to the whole CSV text.
            return File(encoding.GetBytes(preamble + sbFinal.AddUnicodeDisclaimer()),
                "text/csv; charset=UTF-8",
                string.Format("AMS Transactions Report {0}.csv", DateTime.Now.ToString("dddd, MMMM d,yyyy HHmmss")));
        }
        else
        {
            // Same columns as the other branch, but a row with no TransactionTypeID is labelled
            // with the Withdrawal type name instead of its TransactionType text.
            var records = model.TransactionQueryResult.Select(t => new
            {
                Date = t.TrxnDate.HasValue
                    ? "\"" + t.TrxnDate.Value.ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\""
                    : string.Empty,
                Merchant = string.Format("{0}-{1}", t.MerchantID, t.MerchantName).UnicodeSpecialCharacters(),
                Type = !t.TransactionTypeID.HasValue
                    ? Common.Constants.TransactionType.Withdrawal.GetName()
                    : t.TransactionType.UnicodeSpecialCharacters(),
                CR_DR = t.CRDRType == 0 ? "DR" : "CR",
                Amount = "\"" + string.Format("{0:N2}", ((decimal?) t.Amount).ConvertFromPiaster(model.DecimalFraction)) + "\"",
                Tips =
                    "\"" + string.Format("{0:N2}", ((decimal?) t.Tips).ConvertFromPiaster(model.DecimalFraction)) +
                    "\"",
                Conv_Fees =
                    "\"" + string.Format("{0:N2}", ((decimal?) t.ConvFees).ConvertFromPiaster(model.DecimalFraction)) +
                    "\"",
                Acq_Fees =
                    "\"" + string.Format("{0:N2}", ((decimal?) t.AcqFees).ConvertFromPiaster(model.DecimalFraction)) +
                    "\"",
                MDR = "\"" + string.Format("{0:N2}",
                          ((decimal?) t.MDRCalcValue).ConvertFromPiaster(model.DecimalFraction)) + "\"",
                Net_Amount =
                    "\"" + string.Format("{0:N2}", ((decimal?) t.NetAmount).ConvertFromPiaster(model.DecimalFraction)) +
                    "\"",
                Consumer_Amount = "\"" + string.Format("{0:N2}",
                                      ((decimal?) t.ConsumerAmount).ConvertFromPiaster(model.DecimalFraction)) +
                                  "\"",
                CYDAREL_Original_Trancation =
                    string.Format("{0}",
                        t.TxnId > 0 ? t.TxnId.ToString().UnicodeSpecialCharacters() : string.Empty)
            });

            if (records.Any())
            {
                var items = records.ToList();

                if (items.Count > 0)
                {
                    foreach (var record in items)
                    {
                        sbFinal.AppendLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}",
                            record.Date, record.Merchant, record.Type, record.CR_DR, record.Amount, record.Tips,
                            record.Conv_Fees, record.Acq_Fees, record.MDR, record.Net_Amount, record.Consumer_Amount,
                            record.CYDAREL_Original_Trancation));
                    }
                }
            }

            // The footer totals follow the last data row.
            sbFinal.Append(sbFooter);

            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(true, true);
            string preamble = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.UTF8.GetPreamble());
            return File(encoding.GetBytes(preamble + sbFinal.AddUnicodeDisclaimer()),
                "text/csv; charset=UTF-8",
                string.Format("AMS Transactions Report {0}.csv", DateTime.Now.ToString("dddd, MMMM d,yyyy HHmmss")));
        }

        #endregion
    }

    /// <summary>
    /// Passes the transaction's amount, fee, tip, type, refund flag and response code to
    /// TransactionTypeUtility.SumTotalNet. A null ResponseCode is passed as 0.
    /// </summary>
    private decimal? SumTotalNet(SearchTransaction transaction)
    {
        return TransactionTypeUtility.SumTotalNet(transaction.Amount, transaction.FeeAmount, transaction.TipAmount,
            transaction.TxnTypeId, transaction.ResponseCode ?? 0, transaction.IsRefund);
    }

    #region Transaction Receipt

    [OverrideAuthorization] // also the users HomeController lands on the transactions page, whose receipts it loads
    [AuthorizeRoles(UserAccount.LOCALMERCHANTROLENAME, "BankReporting", "MerchantManager", "MerchantUser",
        UserAccount.AGGREGATORMERCHANTROLENAME,
        UserAccount.AGGREGATORACCOUNTROLENAME,
        UserAccount.BANKROLENAME,
        UserAccount.TERMINALROLENAME,
        UserAccount.MERCHANTBRANCHROLENAME, UserAccount.MERCHANTSUPERVISORROLENAME, UserAccount.BANKHELPDESK,
        UserAccount.BANKAUDITORROLENAME, UserAccount.ACCOUNTINGADMINROLENAME, UserAccount.BANKFINANCIALROLENAME)]
    public ActionResult ShowReceipt(long tid)
    {
        // The compose step never sets TxnId, so it is filled here from the request. The partial
        // view gets it even when no receipt was found.
        var model = ComposeTransactionReceiptModel(tid);
        model.TxnId = tid;
        return PartialView("_ShowReceipt", model);
    }

    private TransactionReceiptModel ComposeTransactionReceiptModel(long tid)
    {
        TransactionReceiptModel model = new TransactionReceiptModel();

        // The request sets only TransId; the refund path also asks for the remaining refund
        // amount.
        FetchTransactionReceiptReq fetchTransactionReceiptReq = new FetchTransactionReceiptReq {TransId = tid};

        FetchTransactionReceiptRes fetchTransactionReceiptRes =
            SecureExecute(TransactionManagementHelper.Instance.FetchReceipt, fetchTransactionReceiptReq);

        TransactionReceipt receipt = fetchTransactionReceiptRes.Receipt;

        if (receipt != null)
        {
            // Runs before any receipt data reaches the model, with the receipt's own bank,
            // merchant, branch and terminal node ids.
            CheckDataAuth(receipt.BankId, receipt.MerchantRefId, receipt.MerchantBranchId, receipt.TerminalNodeId);

            model.TxnTypeId = receipt.TxnTypeId;
            model.MerchantName = receipt.MerchantName;

            model.MerchantAddress = string.Format("{0} - {1}", receipt.MerchantAddress, receipt.MerchantCity).Trim('-');

            model.MerchantID = Convert.ToString(receipt.MerchantId);

            if (receipt.MonoLogo != null)
            {
                // The logo bytes are embedded as a base64 data URI, so the view can render them
                // without a separate image request.
                model.MonoLogo = string.Format("data:image/gif;base64,{0}", Convert.ToBase64String(receipt.MonoLogo));
            }

            model.TerminalName = receipt.TerminalName;
            model.BatchNo = Convert.ToString(receipt.BatchNo);

            switch (receipt.TransactionChannel)
            {
                // For this channel only RRN is filled, from the last six characters of ReceiptNo;
                // for example "123456789" gives "456789". ReceiptNo and STAN stay unset.
                case (int) TransactionChannel.Tahweel:
                    var threeDigitReceipt = receipt.ReceiptNo;
                    if (threeDigitReceipt != null && threeDigitReceipt.Length > 6)
                    {
                        threeDigitReceipt = threeDigitReceipt.Substring(threeDigitReceipt.Length - 6);
                    }

                    model.IsTahweel = true;
                    // A receipt number of "0" is treated as absent and shown blank.
                    model.RRN = threeDigitReceipt == "0" ? String.Empty : threeDigitReceipt;

                    break;
                default:
                    // When the receipt has an RRN, it is used directly together with ReceiptNo and
                    // with MerchRefTxn as STAN.
                    if (!string.IsNullOrWhiteSpace(receipt.RRN))
                    {
                        model.ReceiptNo = receipt.ReceiptNo;
                        model.STAN = receipt.MerchRefTxn;
                        model.RRN = receipt.RRN == "0" ? String.Empty : receipt.RRN;
                    }
                    else
                    {
                        // For clearance transactions without an RRN, the receipt's own Id stands
                        // in as the RRN.
                        if (model.TxnTypeId == (int) Common.Constants.TransactionType.ZeroClearance ||
                            model.TxnTypeId == (int) Common.Constants.TransactionType.WithdrawalClearance)
                        {
                            model.RRN = receipt.Id.ToString();
                        }
                        else
                        {
                            // For other transactions without an RRN, the fields shift: MerchRefTxn
                            // is shown as the receipt number, and ReceiptNo moves into the RRN
                            // slot.
                            model.ReceiptNo = receipt.MerchRefTxn;
                            model.RRN = receipt.ReceiptNo == "0" ? String.Empty : receipt.ReceiptNo;
                        }
                    }

                    break;
            }

            model.TerminalID = Convert.ToString(receipt.TerminalId);
            model.TransactionType = fetchTransactionReceiptRes.TransactionTypeName;
            model.TransactionChannel = receipt.TransactionChannel;
            model.ResponseCode = receipt.ResponseCode;

            // Only the success response code counts as approved; every other code, including
            // unknown ones, shows the declined texts in both languages.
            if (receipt.ResponseCode == (int) ResponseCodes.TransSuccess)
            {
                model.StatusEn = "Approved";
                model.StatusAr = "عملية مقبولة";
            }
            else
            {
                model.StatusEn = "Decliend";
                model.StatusAr = "العملية مـرفـوضـة";
            }

            model.CardNo = receipt.CardNo;

            if (!String.IsNullOrWhiteSpace(receipt.CardNo))
            {
                var format = fetchTransactionReceiptRes.MessageFormat;

                // Card brand comes from the first digit unless the message format is QR, which
                // always shows meeza. For example, a card number starting with 4 under a non-QR
                // format is VISA. A first digit other than 4 or 5 in a non-QR format leaves
                // CardType unset.
                if (model.CardNo.StartsWith("4") && !format.Equals(MessageFormat.QR.ToString()))
                {
                    model.CardType = "VISA";
                }
                else if (model.CardNo.StartsWith("5") && !format.Equals(MessageFormat.QR.ToString()))
                {
                    model.CardType = "MASTERCARD";
                }
                else if (format.Equals(MessageFormat.QR.ToString()))
                {
                    model.CardType = "meeza";
                }
            }

            // The N precision is built from DecimalFraction; a value of 2 produces "{1:N2}".
            // Currency comes before the main amount but after fee, tip and total.
            model.Amount = string.Format("{0} {1:N" + fetchTransactionReceiptRes.DecimalFraction + "}", receipt.Currency,
                ((decimal?) receipt.Amount).ConvertFromPiaster(fetchTransactionReceiptRes.DecimalFraction));
            // The running total adds raw receipt values and is converted only once, at the end.
            // For example, Amount 10000 plus FeeAmount 500 gives 10500, which is then converted
            // once.
            decimal totalAmount = receipt.Amount;

            // FeeAmount is nullable; a null compares as not greater than zero, so it is skipped
            // along with zero.
            if (receipt.FeeAmount > 0)
            {
                model.FeeAmount = string.Format(
                    "{0:N" + fetchTransactionReceiptRes.DecimalFraction + "} {1}",
                    receipt.FeeAmount.ConvertFromPiaster(fetchTransactionReceiptRes.DecimalFraction), receipt.Currency);
                totalAmount += receipt.FeeAmount ?? decimal.Zero;
            }

            if (receipt.TipAmount > 0)
            {
                model.TipAmount = string.Format(
                    "{0:N" + fetchTransactionReceiptRes.DecimalFraction + "} {1}",
                    receipt.TipAmount.ConvertFromPiaster(fetchTransactionReceiptRes.DecimalFraction), receipt.Currency);
                totalAmount += receipt.TipAmount ?? decimal.Zero;
            }

            // A total line appears only when a positive fee or tip was added; otherwise it would
            // just repeat the amount.
            if (totalAmount > receipt.Amount)
            {
                model.TotalAmount = string.Format("{0:N" + fetchTransactionReceiptRes.DecimalFraction + "} {1}",
                    ((decimal?) totalAmount).ConvertFromPiaster(fetchTransactionReceiptRes.DecimalFraction), receipt.Currency);
            }

            model.AuthCode = Convert.ToString(receipt.AuthCode);

            if (receipt.TransactionMethod != null)
            {
                model.TransactionMethod = receipt.TransactionMethod;
            }

            // Date and time are split into two day-first fields, and the time uses the 24-hour
            // clock.
            model.Date = receipt.Date.ToString("dd/MM/yy");
            model.Time = receipt.Date.ToString("HH:mm");

            model.CardHolderName = receipt.CardHolderName;

            // Online PIN is checked before offline, so the online message wins when both flags are
            // true. Neither message appears when TransactionMethod is blank.
            if (!string.IsNullOrWhiteSpace(receipt.TransactionMethod) &&
                receipt.IsOnlinePinValid ==
                true)
            {
                model.PinValidationMsg = "Online PIN Verified";
            }
            else if (!string.IsNullOrWhiteSpace(receipt.TransactionMethod) &&
                     receipt.IsOfflinePinValid ==
                     true)
            {
                model.PinValidationMsg = "Offline PIN Verified";
            }

            // A signature image is shown only for a non-empty byte array and a non-blank
            // TransactionMethod.
            if (!string.IsNullOrWhiteSpace(receipt.TransactionMethod) && receipt.Signature != null &&
                receipt.Signature.Length > 0)
            {
                model.SigImgData = string.Format("data:image/gif;base64,{0}", Convert.ToBase64String(receipt.Signature));
            }

            // The PIN suffix appears only for Chip transactions where both PIN flags and the
            // signature are all null.
            if (receipt.IsOnlinePinValid == null && receipt.IsOfflinePinValid == null && receipt.Signature == null &&
                receipt.TransactionMethod ==
                "Chip")
                model.PinVerifiedMsg = "- PIN Verified";
            else
                model.PinVerifiedMsg = string.Empty;

            // The out counts come from the parsed payment details and stay 0 when the text is
            // empty or fails to parse as that list.
            model.ExtraInformation = GetExtraInformationInfoHTML(receipt.ExtraInformation, out var accounts,
                out var services);
            model.InvoiceAccountsCount = accounts;
            model.InvoiceServicesCount = services;

            model.InstallmentCampaign = receipt.InstallCampaign;

            // This overrides the type name set earlier from TransactionTypeName, but it tests the
            // receipt's own TransactionType field.
            if (fetchTransactionReceiptRes.Receipt.TransactionType == "Sale MOTO")
            {
                model.TransactionType = "Sale (M)";
            }
        }

        return model;
    }

    /// <summary>
    /// Overload for callers that need only the HTML; the account and service counts are discarded.
    /// </summary>
    private string GetExtraInformationInfoHTML(string extraInfo)
    {
        return GetExtraInformationInfoHTML(extraInfo, out _, out _);
    }

    /// <summary>
    /// Tries to read extraInfo as a JSON list of AccountPaymentDetails and renders it with
    /// GetAccountPaymentsInfoHTML. Any exception, such as non-JSON text, falls back to a centered
    /// paragraph holding the raw text.
    /// </summary>
    private string GetExtraInformationInfoHTML(string extraInfo, out int accounts, out int services)
    {
        accounts = 0;
        services = 0;
        if (string.IsNullOrWhiteSpace(extraInfo))
            return string.Empty;

        try
        {
            var accountPayments = JsonConvert.DeserializeObject<List<AccountPaymentDetails>>(extraInfo);
            if (accountPayments != null && accountPayments.Any())
            {
                accounts = accountPayments.Count();
                // Services are summed across all accounts; for example, two accounts with 3 and 1
                // services give accounts 2 and services 4.
                services = accountPayments.Sum(a => a.Services.Count());
            }

            return accountPayments.GetAccountPaymentsInfoHTML();
        }
        catch (Exception)
        {
            // The raw text is HTML-encoded before it goes into the span, so markup characters in
            // it display as text.
            return "<p class='MsoNormal LineHeightTen' align='center' style='text-align: center'>\r\n" +
                   $"                            <span>{HttpUtility.HtmlEncode(extraInfo)}</span></p>";
        }
    }

    #endregion

    #region Transaction Refund

    [AuthorizeRoles(UserAccount.LOCALMERCHANTROLENAME,
        UserAccount.AGGREGATORMERCHANTROLENAME,
        UserAccount.AGGREGATORACCOUNTROLENAME,
        UserAccount.BANKROLENAME,
        UserAccount.TERMINALROLENAME,
        UserAccount.MERCHANTBRANCHROLENAME, UserAccount.MERCHANTSUPERVISORROLENAME, UserAccount.BANKHELPDESK,
        UserAccount.BANKAUDITORROLENAME, UserAccount.ACCOUNTINGADMINROLENAME, UserAccount.BANKFINANCIALROLENAME)]
    public ActionResult ShowRefund(int tid)
    {
        // The refund permission is checked before any receipt is fetched. Without it, the action
        // throws SOLRANEXNotAuthorizedException instead of returning a view.
        bool HasUserHasRefundPermission = UserCanRefund();
        if (HasUserHasRefundPermission)
        {
            var model = ComposeTransactionRefundModel(tid);
            model.TxnId = tid;
            return PartialView("_ShowRefund", model);
        }
        else
        {
            throw new SOLRANEXNotAuthorizedException();
        }
    }

    /// <summary>
    /// The reason defaults to empty and is copied onto the model even when no receipt is found.
    /// </summary>
    private TransactionRefundModel ComposeTransactionRefundModel(int tid, string reason = "")
    {
        TransactionRefundModel model = new TransactionRefundModel();

        // ShowRemainingRefundAmount asks the same receipt call to also return
        // RemainingRefundAmount, which is copied onto the model further down.
        FetchTransactionReceiptReq fetchTransactionReceiptReq = new FetchTransactionReceiptReq
        {
            TransId = tid,
            ShowRemainingRefundAmount = true
        };

        FetchTransactionReceiptRes fetchTransactionReceiptRes =
            SecureExecute(TransactionManagementHelper.Instance.FetchReceipt, fetchTransactionReceiptReq);

        TransactionReceipt receipt = fetchTransactionReceiptRes.Receipt;

        model.RefundReason = reason;

        if (receipt != null)
        {
            CheckDataAuth(receipt.BankId, receipt.MerchantRefId, receipt.MerchantBranchId, receipt.TerminalNodeId);

            // Stored as a converted decimal; the formatted Amount string below reuses this value
            // rather than converting again.
            model.OriginalTransactionAmount = ((decimal?) receipt.Amount).ConvertFromPiaster(fetchTransactionReceiptRes.DecimalFraction);

            model.TxnId = tid;

            model.TransactionChannel = fetchTransactionReceiptRes.Receipt.TransactionChannel;
            // Only a RefundButton value of 1 enables voiding; every other value, including 0,
            // leaves it disabled.
            model.UserCanVoid = fetchTransactionReceiptRes.RefundButton == 1;

            // In case user can refund otherwise we don't need 
            // to send this scare data.
            if (model.UserCanVoid)
            {
                model.Amount = string.Format(
                    "{0:N" + fetchTransactionReceiptRes.DecimalFraction + "} {1}",
                    model.OriginalTransactionAmount,
                    receipt.Currency);
            }

            model.HasToken = receipt.HasToken;

            model.RemainingRefundAmount = fetchTransactionReceiptRes.RemainingRefundAmount;

            // Outside the CYDAREL environment, a receipt whose message format is CYDARELPos is
            // marked as having a token even when the receipt says it has none.
            if (!model.HasToken && !(Resources.PortalResource.Environment.Equals("CYDAREL")) &&
                fetchTransactionReceiptRes.MessageFormat == MessageFormat.CYDARELPos.ToString())
                model.HasToken = true;
        }

        return model;
    }

    #endregion
}
}
