namespace SOLRANEX.TLVParser
{
    /// <summary>
    /// EMV data sent by the terminal in clear, as BER-TLV hex.
    /// </summary>
    public class EMVInfoPlainWrapper : EMVInfoWrapper
    {
        public override void LoadData(string data)
        {
            // Replaces any earlier list; ExtractCardDetails then overwrites every card detail from
            // it.
            ExtractedTLVList = TLVReader.Parse(data);
            ExtractCardDetails();
        }
    }
}
