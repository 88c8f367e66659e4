/*
 * Holds payment order transaction rows as search results on top of SearchViewModelBase.
 */
using Common.Message.IntegrationMessages.Invoice;
using Portal.Areas.ViewModels;
using System.Collections.Generic;

namespace Portal.ViewModels
{
    public class PayLinkSearchOrderPaymentViewModel : SearchViewModelBase
    {
        public List<PaymentOrderTransactionSearchModel> PaymentOrders { get; set; }
    }
}
