namespace Common.Message.IntegrationMessages.RENMETECTouchPoints
{
    /// <summary>
    /// TouchPoints: points balance of a card.
    /// </summary>
    public class BalanceReq : SharedReq
    {
    }
}
