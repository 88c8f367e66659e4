namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A host of a bank with the host's name and message format, and whether it is enabled for the bank.
    /// </summary>
    public class BankHostVM : BankHost
    {
        /// <summary>
        /// HostName and the message format come from the host, not from the BankHost row.
        /// </summary>
        public virtual string HostName { get; set; }

        public virtual int CommunicationMessageFormatId { get; set; }

        public virtual bool IsEnabled { get; set; }
    }
}
