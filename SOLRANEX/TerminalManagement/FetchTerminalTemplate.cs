/*
 * Loads a template by id. If it is found, the response also gets its terminal type name and, when
 * asked, its assigned terminals. An unknown id still reports Success, with no Template.
 */
using Common.Constants;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class FetchTerminalTemplate : FetchTerminalTemplate<FetchTerminalTemplateReq, FetchTerminalTemplateRes>
    {
    }

    /// <summary>A template with the name of its terminal type and, when asked for, the terminals assigned to it.</summary>
    public class FetchTerminalTemplate<T, R> : TransformOperationBase<T, R>
        where T : FetchTerminalTemplateReq, new()
        where R : FetchTerminalTemplateRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Template = TerminalTemplateDBHelper.GetTerminalTemplate(requestParameter.TemplateId);
            if (responseParameter.Template != null)
            {
                if (responseParameter.Template.TerminalType_Id.HasValue)
                    responseParameter.TerminalTypeName = ((TerminalTypes)responseParameter.Template.TerminalType_Id.Value).ToString();
                // IncludeAssignedTerminals is nullable, and comparing it with == true treats null
                // as false.
                if (requestParameter.IncludeAssignedTerminals == true)
                    responseParameter.AssignedTerminals = TerminalAssignedTemplatesDBHelper.GetTemplateAssignedTerminals(responseParameter.Template.Id);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
