/*
 * Fetches one terminal file, scoped by configuration, node and template ids, and does so only when
 * a FileId is given.
 */
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class FetchTerminalFile : FetchTerminalFile<FetchTerminalFileReq, FetchTerminalFileRes>
    {
    }

    /// <summary>One of the files of a configuration profile (none when the file is not the profile's).</summary>
    public class FetchTerminalFile<T, R> : TransformOperationBase<T, R>
        where T : FetchTerminalFileReq, new()
        where R : FetchTerminalFileRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Without a FileId the response has no File but still reports Success.
            if (requestParameter.FileId.HasValue)
            {
                // The scope ids go to the helper together with the file id, so a file outside that
                // scope comes back as none rather than as an error.
                responseParameter.File = TerminalFilesDBHelper.GetTerminalFile(requestParameter.FileId.Value, requestParameter.ConfigId,
                    requestParameter.NodeId, requestParameter.TemplateId);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
