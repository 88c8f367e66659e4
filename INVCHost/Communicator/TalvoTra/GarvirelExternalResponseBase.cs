namespace INVCHost.Communicator.Messages.TalvoTra
{
    /// <summary>The common part of the insurer's API answers.</summary>
    public class GarvirelExternalResponseBase
    {
        public string validationResult { get; set; }

        public string responseCode { get; set; }

        public string status { get; set; }

        public string message { get; set; }
    }
}
