using Common.Message.GroupCategoryCodeMessages;

namespace SOLRANEX.GroupCategoryCodeManagement
{
    /// <summary>Bank/SaveBankGroup: saves a bank group through SaveGroup.</summary>
    public class SaveBankGroup : SaveGroup<SaveGroupReq, SaveGroupRes>
    {
    }
}
