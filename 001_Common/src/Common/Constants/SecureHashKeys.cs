namespace Common.Constants
{
    /// <summary>
    /// Names of the fields a secure hash is made over (SecureHashGenerator.ComposeData sorts them by name).
    /// Spellings of one field are aliases of one value.
    /// </summary>
    public enum SecureHashKeys
    {
        Amount,
        AMOUNT = Amount,
        MID,
        TxnId,
        ChannelId,
        CHANNELID = ChannelId,
        SERVICECHANNELID = ChannelId,
        CubeBankId,
        SchemeClientId,
        IsMaintenanceMode,
        IsSettlementMode,
        DateTimeLocalRequest
    }
}
