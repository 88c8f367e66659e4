namespace PayInterface.Models
{
    /// <summary>The status of a MoMo payment shown to the payer.</summary>
    public class MomoPayOrderStatusModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string MoMoPayR2PRef { get; set; }
    }
}
