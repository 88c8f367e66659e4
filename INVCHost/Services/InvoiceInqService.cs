/*
 * Answers a bill inquiry for one biller. It finds the oldest open invoice whose account matches
 * the request's first reference number, then returns its number, amounts and a list of labelled
 * display rows. A missing field list, a missing reference field or no matching invoice each end
 * the call with an InvoiceCloudException.
 */
using DAL;
using INVCHost.Enums;
using INVCHost.Manager;
using INVCHost.Messages;
using System.Linq;
using Common.Constants;

namespace INVCHost.Services
{
    public class InvoiceInqService : ServiceBase<InvoiceInq, InvoiceInqRes>
    {
        protected override void Execute(InvoiceInq request, InvoiceInqRes response)
        {
            // Without a field list the reference number cannot be read, so the request is rejected
            // as needing more info.
            if (request.Fields == null)
                throw new InvoiceCloudException(ErrorMessagesEnum.NeededMoreInfo);

            var context = new InvoiceCloudEntities();

            // Only the field named ReferenceNumber1 is used. Any other fields are ignored.
            var f = request.Fields.FirstOrDefault(f => f.Name == FieldsEnum.ReferenceNumber1.ToString());
            if (f == null)
                throw new InvoiceCloudException(ErrorMessagesEnum.NeededMoreInfo);
            var refNumber1 = f.Value;

            // An invoice qualifies when it is active or partially paid, not deleted and owned by
            // the requesting biller. When several qualify, the one with the earliest IssueDate is
            // returned.
            var invoice =
                context.Invoices.Where(
                    i =>
                    i.Account.ReferenceNumber1 == refNumber1 && (i.Status == (int)ObjectStatus.Active || i.Status == (int)ObjectStatus.PartialPaid) &&
                    !i.IsDeleted && i.BillerId == request.BillerId)
                .OrderBy(i => i.IssueDate)
                .FirstOrDefault();

            if (invoice == null)
                throw new InvoiceCloudException(ErrorMessagesEnum.ThereIsNoInvoice);

            response.InvoiceAmount = invoice.Amount;
            response.InvoiceNumber = invoice.Number.ToString();
            response.InvoiceTotalAmount = invoice.TotalAmount();
            response.DisplayData = new System.Collections.Generic.List<InvoiceDisplayData>();


            // "EGP"
            var currencyCode = InvoiceNotificationMessages.Get(INVConstants.DefaultCurrency);

            #region "Response - DisplayData"
            string accountName = GetBillerLocalText(BillerLocalEnum.AccountName, null, context); // "Accoount Name"
            response.DisplayData.Add(new InvoiceDisplayData() { Title = accountName, Information = invoice.Account.Name });

            string accountNumber = GetBillerLocalText(BillerLocalEnum.AccountNumber, null, context); // "Reference Number"
            response.DisplayData.Add(new InvoiceDisplayData() { Title = accountNumber, Information = invoice.Account.ReferenceNumber1 });

            string invoiceNumber = GetBillerLocalText(BillerLocalEnum.BillNumber, null, context);// "Bill Number"
            response.DisplayData.Add(new InvoiceDisplayData() { Title = invoiceNumber, Information = invoice.Number.ToString() });

            string invoiceDueDate = GetBillerLocalText(BillerLocalEnum.DueDate, null, context);// "Due Date"
            // An invoice with no expiry date shows the minimum DateTime value, formatted
            // dd/MM/yyyy.
            response.DisplayData.Add(new InvoiceDisplayData() { Title = invoiceDueDate, Information = invoice.ExpireDate.GetValueOrDefault().ToString("dd/MM/yyyy") });

            string invoiceAmount = GetBillerLocalText(BillerLocalEnum.Amount, null, context); // "Amount"
            // Amount, fee and total are shown with two decimals, whatever currency the text names,
            // followed by that currency text.
            response.DisplayData.Add(new InvoiceDisplayData() { Title = invoiceAmount, Information = string.Format("{0:N2} {1}", invoice.Amount, currencyCode) });

            string invoiceFee = GetBillerLocalText(BillerLocalEnum.Fee, null, context); // "Fee"
            response.DisplayData.Add(new InvoiceDisplayData() { Title = invoiceFee, Information = string.Format("{0:N2} {1}", invoice.AdditionalFees, currencyCode) });

            string invoiceTotal = GetBillerLocalText(BillerLocalEnum.TotalAmount, null, context); // "Total Amount"
            response.DisplayData.Add(new InvoiceDisplayData() { Title = invoiceTotal, Information = string.Format("{0:N2} {1}", invoice.TotalAmount(), currencyCode) });
            #endregion

            // Success is set only after every row has been added, so any exception above leaves it
            // false.
            response.Success = true;
        }
    }
}
