namespace Common.DbPropertyLayer
{
    public class WithdrawalHistoryDetailsSearch
    {
    }
}
