namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A host record as kept in the hosts master: its reference, name and message format.
    /// </summary>
    public class HostMaster
    {
        public virtual int HostRefId { get; set; }

        public virtual string HostName { get; set; }

        /// <summary>
        /// An int here but int? on Host.
        /// </summary>
        public virtual int CommunicationMessageFormatId { get; set; }
    }
}
