using Common.DbPropertyLayer;

namespace Common.Message.BankMessages
{
    /// <summary>
    /// A bank MDR exceptional rule as edited in the MDR template pages, with the channel of its template.
    /// </summary>
    public class BankMDRExceptionalVM : BankMDRExceptional
    {
        /// <summary>
        /// Spelled ChanelId; code that reads it must use this exact name.
        /// </summary>
        public int ChanelId { get; set; }
    }
}
