namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// What a host needs besides the message to carry out one call (accounts, the kind of call,
    /// references); each kind of host has its own subclass.
    /// </summary>
    public class AdditionalConfigurations
    {
        /// <summary>
        /// Reference of the transaction at the host (3-D Secure id, order number).
        /// </summary>
        public string TranactionNo { get; set; }
    }
}
