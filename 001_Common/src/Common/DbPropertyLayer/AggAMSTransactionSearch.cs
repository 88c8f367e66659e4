namespace Common.DbPropertyLayer
{
    public class AggAMSTransactionSearch
    {
        public virtual string MerchantRefID { get; set; }

        public virtual string SettBankAccNumber { get; set; }

        public virtual decimal WithdrawalAmount { get; set; }

        public virtual bool IsWithdrawal { get; set; }
    }
}
