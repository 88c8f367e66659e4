namespace PayInterface.Models
{
    /// <summary>The card's touch points and what they pay of the amount (pay by points).</summary>
    public class PointsModel
    {
        public CardPaymentModel CardModel { get; set; }
        public bool CanPayTotalAmountByPoint { get; set; }
        public string ConsumerTotalTouchPoints { get; set; }
        public string ConsumerEquivalentAmount { get; set; }
        public string CurrencyName { get; set; }
        public string TotalAmountWithTipsFormatted { get; set; }
    }
}
