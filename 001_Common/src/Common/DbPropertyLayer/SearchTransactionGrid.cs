namespace Common.DbPropertyLayer
{
    public class SearchTransactionGrid : SearchTransaction
    {
    }
}
