/*
 * Splits a configuration profile's parameters and values into two display tabs. Parameters whose
 * Type is "file", and the values bound to them, go to a Files tab together with the referenced
 * file records; everything else goes to a Parameters tab. Execute reads ConfigProfileId.Value
 * without a check, relying on ValidateRequest having rejected a missing or non-positive id.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class BuildConfigurationProfile : BuildConfigurationProfile<BuildConfigurationProfileReq, BuildConfigurationProfileRes>
    {
    }

    /// <summary>
    /// A configuration profile as its screen shows it: the tab of its parameters with their values, and the tab of its
    /// files (without their content).
    /// </summary>
    public class BuildConfigurationProfile<T, R> : TransformOperationBase<T, R>
        where T : BuildConfigurationProfileReq, new()
        where R : BuildConfigurationProfileRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.ConfigProfileId.GetValueOrDefault() <= 0)
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var profileId = (int)requestParameter.ConfigProfileId.Value;
            var parameters = ParametersDBHelper.GetAllParameters(profileId);
            var values = ConfigurationProfileParamtersDBHelper.GetAllConfigurationProfileParamters(profileId);
            var fileParameters = parameters.Where(p => p.Type == "file").ToList();
            // A value belongs to the file tab when its ParameterId equals a file parameter's
            // RefrenceId.
            var fileValues = values.Where(v => fileParameters.Any(p => p.RefrenceId == v.ParameterId)).ToList();
            // A file value's text is a file id. Blank values are skipped, and ids with no file
            // record are dropped. A non-numeric value makes int.Parse throw, which fails the whole
            // request.
            var files = fileValues.Where(v => !string.IsNullOrWhiteSpace(v.ParamterValue)).Select(v => TerminalFilesDBHelper.GetTerminalFile(int.Parse(v.ParamterValue))).Where(f => f != null).ToList();
            // Content is cleared on the loaded records, so the response carries only file
            // metadata.
            files.ForEach(f => f.FileContent = null);
            responseParameter.TabParameterList = new List<ConfTabModel>
            {
                new ConfTabModel
                {
                    // Except removes the objects picked for the Files tab, so each parameter and
                    // value appears in one tab only. Except also drops duplicates from the first
                    // list.
                    TabName = "Parameters",
                    Parameters = parameters.Except(fileParameters).ToList(),
                    Values = values.Except(fileValues).ToList()
                },
                new ConfTabModel { TabName = "Files", Parameters = fileParameters, Values = fileValues, Files = files }
            };
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
