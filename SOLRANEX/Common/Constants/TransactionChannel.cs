namespace Common.Constants
{
    /// <summary>
    /// Channel of a transaction: the lookup channels of transaction types (as TransactionChannelEnum) and the channels a notification names in PaidThrough.
    /// </summary>
    public enum TransactionChannel
    {
        VisaMaster = 1,
        Tahweel = 2,
        mVisa = 3,
        VisaMasterOrAMEX = 4,
        POS = 10,
        APIs = 11,
        MW = 12,
        /// <summary>
        /// MWServer and MwMOMOPay are aliases of 12 and 13, not new channels.
        /// </summary>
        MWServer = MW,
        MomoPay = 13,
        MwMOMOPay = MomoPay
    }
}
