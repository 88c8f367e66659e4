namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// A host communicator with the variables of the call in progress (its communication log, the
    /// merchant it is made for) and of the host session (access token).
    /// </summary>
    public abstract class HostsCommunicatorWithVariables : HostsCommunicator
    {
        public long CommunicationLogId { get; set; }

        public string MerchantId { get; set; }

        /// <summary>
        /// Bearer token of the host's OAuth session, renewed when the host refuses it.
        /// </summary>
        public string MoMoPayVersionTwoToken { get; set; }

        public override void LogException(System.Exception ex)
        {
            // With a communication log set, the exception is filed against that log; the base
            // logging is used only when no log id is set.
            if (CommunicationLogId > 0)
            {
                ListExceptionLogs.Add(ex);
                Framework.Manager.LogManager.LogException(ex, CommunicationLogId);
            }
            else
                base.LogException(ex);
        }
    }
}
