using Common.Constants;
using Common.Exceptions;
using Common.Message.GroupCategoryCodeMessages;

namespace SOLRANEX.GroupCategoryCodeManagement
{
    /// <summary>Bank/SaveBankGroup: saves a bank group through SaveGroup.</summary>
    public class SaveBankGroup : SaveGroup<SaveGroupReq, SaveGroupRes>
    {
        /// <summary>A group without a name (the portal's form requires it) is refused as SaveInstallmentBin refuses a request without its BIN.</summary>
        protected override void ValidateRequest(SaveGroupReq requestParameter)
        {
            // A whitespace-only name is refused as well. It fails as a system exception, not a
            // business one.
            if (string.IsNullOrWhiteSpace(requestParameter.GroupName))
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
        }
    }
}
