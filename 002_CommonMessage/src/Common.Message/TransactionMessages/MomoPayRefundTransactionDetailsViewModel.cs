namespace Common.Message.TransactionMessages
{
    public class MomoPayRefundTransactionDetailsViewModel
    {
    }
}
