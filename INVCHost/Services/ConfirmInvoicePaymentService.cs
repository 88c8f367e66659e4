/*
 * Looks up the oldest open invoice for an account reference within one biller and returns its
 * details as title/value rows for display. The reference comes from the request field named
 * ReferenceNumber1. Each row title is a biller-localized label fetched through GetBillerLocalText,
 * and each value comes from the invoice or its account. Nothing is written to the database.
 */
using Common.Constants;
using DAL;
using INVCHost.Enums;
using INVCHost.Messages;
using System.Collections.Generic;
using System.Linq;

namespace INVCHost.Services
{
    public class ConfirmInvoicePaymentService : ServiceBase<ConfirmInvoicePayment, ConfirmInvoicePaymentRes>
    {
        protected override void Execute(ConfirmInvoicePayment request, ConfirmInvoicePaymentRes response)
        {
            if (request.Fields == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.MissingArgument);
            }

            InvoiceCloudEntities dbContext = new InvoiceCloudEntities();
            // Fields are matched by exact, case-sensitive name, and a missing field is treated
            // like a missing request.
            var refNumberField = request.Fields.FirstOrDefault(f => f.Name == FieldsEnum.ReferenceNumber1.ToString());
            if (refNumberField == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.MissingArgument);
            }

            string refNumber1 = refNumberField.Value; 
            // Only undeleted Unpaid or Partial invoices of the requesting biller qualify, and
            // ordering by IssueDate picks the earliest issued one.
            var invoice = dbContext.Invoices
                                   .Where(i => i.Account.ReferenceNumber1 == refNumber1 &&
                                              (i.Status == (int)InvoiceStatusEnum.Unpaid || i.Status == (int)InvoiceStatusEnum.Partial) &&
                                              i.IsDeleted == false &&
                                              i.BillerId == request.BillerId)
                                  .OrderBy(i => i.IssueDate)
                                  .FirstOrDefault();

            if (invoice == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.NoUnpaidInvoiceFound);
            }
            // Rows are added in a fixed order: account name, account number, bill number, due
            // date, amount, fee, total.
            response.DisplayData = new List<InvoiceDisplayData>();

            string currency = InvoiceNotificationMessages.Get(INVConstants.DefaultCurrency);

            string accountName = GetBillerLocalText(BillerLocalEnum.AccountName, null, dbContext);
            response.DisplayData.Add(new InvoiceDisplayData { Title = accountName, Information = invoice.Account.Name });

            string accountNumber = GetBillerLocalText(BillerLocalEnum.AccountNumber, null, dbContext);
            response.DisplayData.Add(new InvoiceDisplayData { Title = accountNumber, Information = invoice.Account.ReferenceNumber1 });

            string invoiceNumber = GetBillerLocalText(BillerLocalEnum.BillNumber, null, dbContext);
            response.DisplayData.Add(new InvoiceDisplayData { Title = invoiceNumber, Information = invoice.Number.ToString() });

            string dueDate = GetBillerLocalText(BillerLocalEnum.DueDate, null, dbContext);
            // A missing ExpireDate becomes DateTime.MinValue, shown as 01/01/0001.
            response.DisplayData.Add(new InvoiceDisplayData { Title = dueDate, Information = invoice.ExpireDate.GetValueOrDefault().ToString("dd/MM/yyyy") });

            string amount = GetBillerLocalText(BillerLocalEnum.Amount, null, dbContext);
            // N2 gives two decimals with group separators, so under an en-US style culture an
            // Amount of 1234.5 becomes "1,234.50" followed by the currency text.
            response.DisplayData.Add(new InvoiceDisplayData { Title = amount, Information = string.Format("{0:N2} {1}", invoice.Amount, currency)});

            string fee = GetBillerLocalText(BillerLocalEnum.Fee, null, dbContext);
            response.DisplayData.Add(new InvoiceDisplayData { Title = fee, Information = string.Format("{0:N2} {1}", invoice.AdditionalFees, currency) });

            string totalAmount = GetBillerLocalText(BillerLocalEnum.TotalAmount, null, dbContext);
            response.DisplayData.Add(new InvoiceDisplayData { Title = totalAmount, Information = string.Format("{0:N2} {1}", invoice.TotalAmount(), currency) });

            response.Success = true;
        }
    }
}
