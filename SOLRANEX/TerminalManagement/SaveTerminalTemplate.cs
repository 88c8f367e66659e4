/*
 * Creates, renames or deletes a terminal template, giving a new template its own configuration
 * profile. Validation requires a name and refuses a name already used by another template, unless
 * the template is being deleted. Execute trims the name and, for a new template, creates a profile
 * seeded from its type's default template when there is one. An existing template keeps its stored
 * profile.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SaveTerminalTemplate : SaveTerminalTemplate<SaveTerminalTemplateReq, SaveTerminalTemplateRes>
    {
    }

    /// <summary>
    /// Saves (or deletes) a template. A new template gets its configuration profile: a copy of its terminal type's default
    /// template's, else the parameters' default values.
    /// </summary>
    public class SaveTerminalTemplate<T, R> : TransformOperationBase<T, R>
        where T : SaveTerminalTemplateReq, new()
        where R : SaveTerminalTemplateRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            var template = requestParameter.Template;
            if (template == null || string.IsNullOrWhiteSpace(template.TemplateName))
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            // Names are compared after trimming, and the template's own Id is passed so it does
            // not clash with itself.
            if (!template.IsDeleted && TerminalTemplateDBHelper.CheckTerminalTemplateName(template.Id, template.TemplateName.Trim()) != null)
                throw new SOLRANEXBusinessException("A template of this name already exists");
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var template = requestParameter.Template;
            template.TemplateName = template.TemplateName.Trim();
            if (template.Id <= 0)
            {
                // A template without a terminal type passes null, as does a type with no default
                // template.
                var defaultTemplate = template.TerminalType_Id.HasValue ? TerminalTemplateDBHelper.GetTerminalDefaultTemplate(template.TerminalType_Id.Value) : null;
                template.ConfigurationProfile_Id = TerminalConfiguration.NewProfile(defaultTemplate?.Id);
            }
            else
            {
                // The stored profile ID replaces whatever the request carried, so an edit cannot
                // move a template to a different profile.
                template.ConfigurationProfile_Id = TerminalTemplateDBHelper.GetTerminalTemplate(template.Id).ConfigurationProfile_Id;
            }
            TerminalTemplateDBHelper.SaveTerminalTemplate(template);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
