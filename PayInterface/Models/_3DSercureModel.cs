namespace PayInterface.Models
{
    /// <summary>The 3-D Secure challenge page of a card payment.</summary>
    public class _3DSercureModel
    {
        public string ThreeDSURL { get; set; }
        /// <summary>The challenge opens outside the page (MIGS).</summary>
        public bool ExternalRedirect { get; set; }
        public CardPaymentModel CardModel { get; set; }
    }
}
