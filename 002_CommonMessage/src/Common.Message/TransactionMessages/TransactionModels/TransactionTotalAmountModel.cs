namespace Common.Message.TransactionMessages.TransactionModels
{
    public class TransactionTotalAmountModel
    {
    }
}
