namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A fees row as listed on the fees pages.
    /// </summary>
    public class FeesViewModel : Fees
    {
    }
}
