using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    /// <summary>
    /// MPGS: authorize a chip (EMV) or contactless card read at a POS terminal (answered by an MPGSEmvAuthRes).
    /// </summary>
    public class MPGSEmvAuthReq : ExternalRequestBase
    {
        /// <summary>
        /// Operation name as text; nothing here limits it to known values.
        /// </summary>
        public string apiOperation { get; set; }
        public Transaction transaction { get; set; }
        public Order order { get; set; }
        public PosTerminal posTerminal { get; set; }
        public SourceOfFunds sourceOfFunds { get; set; }

        /// <summary>
        /// Serialises every property, so the logged text includes the whole sourceOfFunds.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
