namespace Common.Constants
{
    /// <summary>
    /// Names of the fields a secure hash is made over (SecureHashGenerator.ComposeData sorts them by name).
    /// Spellings of one field are aliases of one value, but for the channel id: each PWMS service hashes it under its
    /// own spelling, and the hash is made over the name ToString gives (an alias may give any of its names).
    /// </summary>
    public enum SecureHashKeys
    {
        Amount,
        /// <summary>
        /// AMOUNT aliases Amount, so both hash under the one name ToString returns for 0.
        /// </summary>
        AMOUNT = Amount,
        MID,
        TxnId,
        /// <summary>
        /// The three channel-id spellings have distinct values, so each keeps its own name in the
        /// hash.
        /// </summary>
        ChannelId,
        CHANNELID,
        SERVICECHANNELID,
        CubeBankId,
        SchemeClientId,
        IsMaintenanceMode,
        IsSettlementMode,
        DateTimeLocalRequest
    }
}
