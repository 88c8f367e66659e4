namespace Common.DbPropertyLayer
{
    /// <summary>Terminal-merchant link row as read by solranex_TerminalMerchantSelectBy* procedures.</summary>
    public class TerminalMerchantDetails : TerminalMerchant
    {
    }
}
