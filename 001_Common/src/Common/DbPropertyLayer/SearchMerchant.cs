namespace Common.DbPropertyLayer
{
    public class SearchMerchant
    {
    }
}
