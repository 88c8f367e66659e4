/*
 * Describes one MomoPay account of a bank by mobile number and USSD string, with flags for its
 * role (master, delivery, commission, logistic fees, discount) and whether it may settle, transfer
 * commission amounts and generate Momo QR codes.
 */
namespace Common.DbPropertyLayer
{
    public class MomoPayAccount
    {
        public virtual long Id { get; set; }

        public virtual long? BankId { get; set; }

        public virtual string MomoPayMobileNumber { get; set; }

        public virtual bool IsMaster { get; set; }

        public virtual bool IsDelivery { get; set; }

        public virtual bool IsCommission { get; set; }

        public virtual bool IsLogisticFees { get; set; }

        public virtual bool IsDiscount { get; set; }

        public virtual bool EnableMomoQRGenerator { get; set; }

        public virtual bool AllowSettle { get; set; }

        public virtual bool AllowTransferCommissionAmount { get; set; }

        public virtual string USSD { get; set; }
    }
}
