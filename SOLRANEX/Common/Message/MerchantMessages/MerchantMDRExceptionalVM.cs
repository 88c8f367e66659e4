using Common.Message.BankMessages;

namespace Common.Message.MerchantMessages
{
    /// <summary>
    /// An MDR exceptional rule of a bank MDR template as shown on the merchant pages.
    /// </summary>
    public class MerchantMDRExceptionalVM : BankMDRExceptionalVM
    {
    }
}
