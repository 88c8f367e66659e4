/*
 * Saves the parameter values posted from the configuration screen into a profile, rewriting only
 * the parameters whose posted value differs from the stored one. The form JSON is parsed during
 * validation, which also finds the profile's owning terminal. Execute then compares each non-file
 * parameter's stored rows with the posted text, replaces them and records the change. After that
 * it sets the terminal's update schedule and returns the published configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SaveConfigurationProfile : SaveConfigurationProfile<SaveConfigurationProfileReq, SaveConfigurationProfileRes>
    {
    }

    /// <summary>
    /// Saves the parameter values the configuration screen posts (FormData: the profile's id, the terminal's node (0 for a
    /// template) and "p_{RefrenceId}" of each parameter, a list parameter's rows one a line), writes each change to the
    /// profile's history and gives the profile a new version. A terminal loads it now or in the scheduled window; its
    /// configuration XML is answered for the portal to publish.
    /// </summary>
    public class SaveConfigurationProfile<T, R> : TransformOperationBase<T, R>
        where T : SaveConfigurationProfileReq, new()
        where R : SaveConfigurationProfileRes, new()
    {
        /// <summary>
        /// The posted FormData parsed into a dictionary. It is filled by ValidateRequest and read
        /// by Execute.
        /// </summary>
        private Dictionary<string, object> form;
        private int profileId;
        /// <summary>
        /// The terminal that owns the profile, as returned by ProfileOwner. It is null when no
        /// terminal is returned, and then the scheduling step is skipped.
        /// </summary>
        private Terminal terminal;

        protected override void ValidateRequest(T requestParameter)
        {
            // Blank FormData gives a null form, which is then rejected together with forms that
            // lack either key.
            form = string.IsNullOrWhiteSpace(requestParameter.FormData) ? null : JsonConvert.DeserializeObject<Dictionary<string, object>>(requestParameter.FormData);
            if (form == null || !form.ContainsKey("ConfigurationProfileId") || !form.ContainsKey("TerminalId"))
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            profileId = Convert.ToInt32(form["ConfigurationProfileId"]);
            // The template argument is passed as 0.
            terminal = TerminalConfiguration.ProfileOwner(profileId, Convert.ToInt32(form["TerminalId"]), 0);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var values = ConfigurationProfileParamtersDBHelper.GetAllConfigurationProfileParamters(profileId);
            // File parameters are left out here; their values are file IDs handled elsewhere.
            foreach (var parameter in ParametersDBHelper.GetAllParameters(profileId).Where(p => p.Type != "file"))
            {
                object posted;
                // A parameter missing from the form keeps its stored value and is not recorded as
                // a change.
                if (!form.TryGetValue("p_" + parameter.RefrenceId, out posted))
                    continue;
                // A list parameter is split on newlines, trimmed and stripped of empty lines, e.g.
                // "A\r\n\nB " gives ["A", "B"]. Any other parameter is taken as a single value,
                // unsplit.
                var rows = parameter.IsMulti == true
                    ? Convert.ToString(posted).Split('\n').Select(r => r.Trim()).Where(r => r.Length > 0).ToList()
                    : new List<string> { Convert.ToString(posted) };
                // Stored rows are put in RowId order so that the joined text lines up with the
                // posted order.
                var current = values.Where(v => v.ParameterId == parameter.RefrenceId).OrderBy(v => v.RowId).ToList();
                var oldValue = string.Join(", ", current.Select(v => v.ParamterValue));
                var newValue = string.Join(", ", rows);
                // Stored and posted values are compared as ", "-joined text, e.g. rows A,B give
                // "A, B". An equal posting causes no write and no history entry.
                if (oldValue == newValue)
                    continue;
                if (parameter.IsMulti == true)
                {
                    // A list is replaced as a whole: every old row is deleted and the new rows are
                    // saved with RowId 0, 1, 2 and so on.
                    current.ForEach(v => ConfigurationProfileParamtersDBHelper.DeleteConfigurationProfileParamter(v));
                    for (int row = 0; row < rows.Count; row++)
                        ConfigurationProfileParamtersDBHelper.SaveConfigurationProfileParamter(new ConfigurationProfileParamter
                        {
                            ConfigurationProfileId = profileId, ParameterId = parameter.RefrenceId, ParamterValue = rows[row], RowId = row
                        });
                }
                else
                {
                    // A single value reuses the first stored row, or starts a new row when the
                    // parameter has none yet.
                    var value = current.FirstOrDefault() ?? new ConfigurationProfileParamter { ConfigurationProfileId = profileId, ParameterId = parameter.RefrenceId };
                    value.ParamterValue = rows[0];
                    ConfigurationProfileParamtersDBHelper.SaveConfigurationProfileParamter(value);
                }
                // The history entry holds the parameter's name and the old and new joined text.
                // The user name falls back to the profile's.
                TerminalConfiguration.RecordChange(profileId, "Parameter changed", parameter.Name, oldValue, newValue,
                    requestParameter.SessionIdentifier, requestParameter.IPAddress, requestParameter.UserId, requestParameter.UserName ?? profile?.UserName);
            }

            if (terminal != null)
            {
                // IsUpdated is reset so the terminal picks up the change. Updating now clears the
                // start date and time window; otherwise only the time of day of TimeFrom and
                // TimeTo is kept.
                terminal.IsUpdated = false;
                terminal.IsUpdateNow = requestParameter.IsUpdateNow;
                terminal.UpdateStartDate = requestParameter.IsUpdateNow ? null : requestParameter.UpdateStartDate;
                terminal.UpdateTimeFrom = requestParameter.IsUpdateNow ? (TimeSpan?)null : requestParameter.TimeFrom.TimeOfDay;
                terminal.UpdateTimeTo = requestParameter.IsUpdateNow ? (TimeSpan?)null : requestParameter.TimeTo.TimeOfDay;
                TerminalDBHelper.SaveTerminal(terminal);
                responseParameter.SerialNumber = TerminalConfiguration.SerialNumber(terminal.NodeId);
            }
            // Publish is called even when terminal is null, so template profiles also get their
            // configuration content.
            responseParameter.ConfigurationContent = TerminalConfiguration.Publish(profileId, terminal);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
