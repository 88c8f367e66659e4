#region

using Common.Message.AppVersionMessages;
using Framework.Core;

#endregion

namespace SOLRANEX.AppVersionManagement
{
    /// <summary>
    /// The action for the AssignAppVersionToTerminals
    /// </summary>
    /// <seealso cref="Common.Message.AppVersionMessages.AssignAppVersionToTerminalsReq" />
    public class AssignAppVersionToTerminals : AssignAppVersionToTerminals<AssignAppVersionToTerminalsReq, AssignAppVersionToTerminalsRes>
    {
    }

    /// <summary>
    /// The action for the SearchAppVersion
    /// </summary>
    /// <seealso cref="Common.Message.AppVersionMessages.SearchAppVersionReq" />
    public class SearchAppVersion : SearchAppVersion<SearchAppVersionReq, SearchAppVersionRes>
    {
    }

    /// <summary>
    /// The action for the SaveAppVersion
    /// </summary>
    /// <seealso cref="Common.Message.AppVersionMessages.SaveAppVersionReq" />
    public class SaveAppVersion : SaveAppVersion<SaveAppVersionReq, SaveAppVersionRes>
    {
    }

    /// <summary>
    /// The action for the FetchAppVersion
    /// </summary>
    /// <seealso cref="Common.Message.AppVersionMessages.FetchAppVersionReq" />
    public class FetchAppVersion : FetchAppVersion<FetchAppVersionReq, FetchAppVersionRes>
    {
    }

    /// <summary>
    /// The action for the FetchAllAppVersion
    /// </summary>
    /// <seealso cref="Common.Message.AppVersionMessages.FetchAllAppVersionReq" />
    public class FetchAllAppVersion : FetchAllAppVersion<FetchAllAppVersionReq, FetchAllAppVersionRes>
    {
    }
}
