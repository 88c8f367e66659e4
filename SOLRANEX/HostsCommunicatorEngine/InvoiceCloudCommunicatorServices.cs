/*
 * Gives the invoice host services fixed numbers, each tagged with the path that
 * InvoiceCloudCommunicator appends to the configured base URL. GetServiceUrl reads the Description
 * and falls back to the member name when the description is missing or blank.
 */
using System.ComponentModel;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Services of the invoice host (INVCHost) the Cube calls; the description is the service's path on the host.
    /// </summary>
    public enum InvoiceCloudCommunicatorServices
    {
        [Description("FetchBiller")]
        FetchBiller = 1,

        [Description("FetchInvoice")]
        FetchInvoice = 2,

        /// <summary>
        /// Goes to the same FetchInvoice path as member 2; renaming either member changes no URL,
        /// but changing its description does.
        /// </summary>
        [Description("FetchInvoice")]
        FetchInvoicesForSingleCustomer = 3,

        [Description("InvoiceNotify")]
        NotifyInvoice = 4,

        [Description("InvoicePaymentsSearch")]
        InvoicePaymentsSearch = 5,

        [Description("SearchInvoice")]
        SearchInvoice = 6,

        [Description("SearchInvoiceTransactions")]
        SearchInvoiceTransactionsEx = 7,

        /// <summary>
        /// Paths need not match member names: GetLastInvoice posts to GetLastInvoiceTransaction.
        /// </summary>
        [Description("GetLastInvoiceTransaction")]
        GetLastInvoice = 8,

        [Description("GetMerchantInvoiceBalance")]
        GetMerchantInvoiceBalanceEx = 9,

        [Description("OrderDetailsInq")]
        Lookup_OrderDetails = 10,

        [Description("ConfirmPaymentOrder")]
        Lookup_ConfirmPayment = 11,

        [Description("OrderStatusInq")]
        ActiveOrCheckStatus = 12,

        [Description("GetLastOrder")]
        LastOrEmpty = 13,

        [Description("CancelPaymentOrder")]
        CancelPaymentOrder = 14,

        [Description("ChangePaymentOrderStatus")]
        ChangePaymentOrderStatus = 15,

        [Description("InitiateOrder")]
        InitiateOrder = 16,

        [Description("PayOnDelivery")]
        PayOnDelivery = 17,

        [Description("GetYallaCode")]
        GetYallaCode = 18,

        [Description("SendOTP")]
        SendOTP = 19,

        [Description("CheckOTP")]
        CheckOTP = 20
    }
}
