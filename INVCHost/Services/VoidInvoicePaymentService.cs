/*
 * Reverses one earlier payment for a biller that is not Online. It checks the request and finds
 * the payment by network reference, invoice number and tenant. The amount must match exactly. The
 * original payment is then soft-deleted, the invoice's AmountPaid goes down, its status is set
 * again, and a payment with the negative amount is added. All these changes are saved in one
 * SaveChanges call. With OnlyApplyBusinessRoles, it stops after validation and only returns the
 * account references.
 */
using System;
using System.Linq;
using System.Transactions;
using Common.Constants;
using DAL;
using INVCHost.Messages;

namespace INVCHost.Services
{
    public class VoidInvoicePaymentService : ServiceBase<VoidInvoicePaymentReq, VoidInvoicePaymentRes>
    {
        protected override void Execute(VoidInvoicePaymentReq request, VoidInvoicePaymentRes response)
        {
            #region [ Initial Validation ]
            if (request.MerchantId <= 0 || string.IsNullOrWhiteSpace(request.NetworkReferenceNumber) ||
                string.IsNullOrWhiteSpace(request.InvoiceNumber))
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidRequest);
            }
            if (request.Amount <= 0)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.AmountMustBeGreaterThanZero);
            }
            #endregion

            #region [ Retrieve Biller by Merchant Id ]
            var context = new InvoiceCloudEntities();
            var selectedBiller = context.Billers.FirstOrDefault(m => m.MerchantId == request.MerchantId);

            if (selectedBiller == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.BillerNotSelected);
            }
            var billerConfig = selectedBiller.BillerConfigurations.FirstOrDefault();
            if (billerConfig == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.BillerHasNoConfiguration);
            }
            // Only Online configurations are refused. Goods and offline billers can void payments.
            if (billerConfig.IntegrationType == (int)InvoiceBillerIntegrationType.Online)//Online
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidRequest);
            }
            #endregion

            #region [ Retrieve Original Payment ]
            // InvoiceNumber must parse as a long, or Convert.ToInt64 throws before the lookup.
            var invNumber = Convert.ToInt64(request.InvoiceNumber);
            var originalPayment = context.Payments
                            .FirstOrDefault(p => p.NetworkReferenceNumber == request.NetworkReferenceNumber && p.Invoice.Number == invNumber
                                    && p.TenantId == selectedBiller.TenantId && !p.IsDeleted);
            if (originalPayment == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.VoidPaymentInvalid);
            }
            // The void amount must equal the payment amount exactly, so a payment cannot be voided
            // in part.
            if (originalPayment.Amount != request.Amount)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.VoidedPaymentAmountMismatch);
            }
            // Example: an invoice with 30 paid and a payment of 40 gives -10, so the void is
            // rejected.
            if ((originalPayment.Invoice.AmountPaid - originalPayment.Amount) < 0)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.VoidedPaymentAmountMoreThanInvoicePaidAmount);
            }
            #endregion

            response.Reference1 = originalPayment.Invoice.Account.ReferenceNumber1;
            response.Reference2 = originalPayment.Invoice.Account.ReferenceNumber2;
            response.Reference3 = originalPayment.Invoice.Account.ReferenceNumber3;
            // In validation-only mode, the references are filled in but nothing is changed or
            // saved. InvoiceNumber and ReferenceNumber stay unset.
            if (request.OnlyApplyBusinessRoles)
                return;

            #region [ Create Payment ]
            originalPayment.Invoice.AmountPaid -= originalPayment.Amount;
            originalPayment.IsDeleted = true;
            // Example: with 100 paid, voiding 100 leaves 0 and the invoice becomes Unpaid. Voiding
            // 40 leaves 60 and it becomes PartiallyPaid.
            originalPayment.Invoice.Status = originalPayment.Invoice.AmountPaid == 0 ? (int)InvoiceStatusEnum.Unpaid : (int)InvoiceStatusEnum.PartiallyPaid;
            var newpayment = CreateVoidPayment(request, context, selectedBiller, originalPayment.Invoice, originalPayment);

            // The soft delete, the invoice update and the new payment row are all saved by this
            // single SaveChanges.
            originalPayment.Invoice.Payments.Add(newpayment);
            context.SaveChanges();
            #endregion

            #region [ Setting Response Out Parameters ]
            response.InvoiceNumber = originalPayment.Invoice.Number.ToString();
            response.ReferenceNumber = newpayment.SystemReferenceNumber;
            #endregion
        }


        /// <summary>
        /// Builds the reversing payment: the original amount with its sign flipped (40 becomes
        /// -40), the invoice's currency, the same method, and the biller's creator and tenant.
        /// </summary>
        private Payment CreateVoidPayment(VoidInvoicePaymentReq request, InvoiceCloudEntities context, Biller selectedBiller, Invoice invoice, Payment originalPayment)
        {
            var payment = new Payment()
            {
                Amount = originalPayment.Amount * -1,
                CreationTime = DateTime.Now,
                Currency = invoice.Currency,
                IsDeleted = false,
                PaidDate = DateTime.Now,
                PaymentMethodId = originalPayment.PaymentMethodId,
                CreatorUserId = selectedBiller.CreatorUserId,
                TraceNumber = request.SystemTraceNum,
                TenantId = selectedBiller.TenantId
            };

            // Card voids take their references from the request. Retail-outlet and
            // internet-banking voids get a new GUID and reuse the original network reference.
            // BenefitPaySubscription, and any method not listed, leave both reference numbers
            // unset.
            switch (request.PaymentMethod)
            {
                case InvoicePaymentMethod.Card:
                    payment.SystemReferenceNumber = request.BraroNiaRefNo.ToString();
                    payment.NetworkReferenceNumber = request.TransactionRefNo;
                    break;
                case InvoicePaymentMethod.RetailOutlet:
                case InvoicePaymentMethod.InternetBanking:
                    payment.SystemReferenceNumber = Guid.NewGuid().ToString();
                    payment.NetworkReferenceNumber = originalPayment.NetworkReferenceNumber;
                    break;
                case InvoicePaymentMethod.BenefitPaySubscription:
                    break;
            }

            return payment;
        }
    }
}
