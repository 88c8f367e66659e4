namespace Common.Constants
{
    /// <summary>
    /// Seconds before a MoMo refund status check runs again: later when MoMo answers by itself (CheckRefund), sooner when the host's status is checked by hand.
    /// </summary>
    public enum MomoPayCallBackRequestThreadSeconds
    {
        /// <summary>
        /// 30 seconds; CheckRefund waits 300, five minutes.
        /// </summary>
        CheckRefundAutoMode = 30,
        CheckRefund = 300
    }
}
