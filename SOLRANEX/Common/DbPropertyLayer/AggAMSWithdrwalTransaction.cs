namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A row of the aggregator's AMS withdrawal transactions (solranex_AggAMSWithdrwalTransaction).
    /// </summary>
    public class AggAMSWithdrwalTransaction
    {
    }
}
