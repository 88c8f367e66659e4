namespace Portal.ViewModels
{
    /// <summary>
    /// The 3-D Secure step of a virtual POS card payment: the page the card holder authenticates on.
    /// </summary>
    public class DorreNoCardThreeDsViewModel
    {
        /// <summary>
        /// The page the card holder is sent to for the 3-D Secure step.
        /// </summary>
        public string ThreeDsUrl { get; set; }
    }
}
