namespace Common.Constants
{
    /// <summary>
    /// Types and states of the MoMo call-back requests of merchant debts (values of MomoPayCallBackType / MomoPayCallBackStatus).
    /// </summary>
    public static class MoMoPayCallBackConstants
    {
        public enum MomoPayCallBackTypes
        {
            R2PMerchantToOVA = MomoPayCallBackType.R2PMerchantToOVA,
            CheckOVABalanceForRefundToMerchant = MomoPayCallBackType.CheckOVABalanceForRefundToMerchant
        }

        public enum MomoPayCallBackStatus
        {
            /// <summary>
            /// global:: is needed because, inside this class, the bare name MomoPayCallBackStatus
            /// means this nested enum, not the outer one.
            /// </summary>
            Pending = global::Common.Constants.MomoPayCallBackStatus.Pending,
            Failed = global::Common.Constants.MomoPayCallBackStatus.Failed,
            Inprocess = global::Common.Constants.MomoPayCallBackStatus.Processing
        }
    }
}
