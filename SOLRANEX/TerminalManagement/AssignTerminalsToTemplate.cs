/*
 * Makes a template's terminals match the request's list. ValidateRequest loads the template into a
 * field that Execute then reads, so the two must run in that order for one request. For terminals
 * missing from the list, Execute deletes their assignment rows and clears their TerminalTemplateId
 * if it still points at this template. Each listed terminal that exists is moved off any other
 * template, given a fresh clone of the template's configuration profile and an update schedule,
 * saved and published. Only terminals with a non-blank serial number are returned.
 */
using System.Collections.Generic;
using System.Linq;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class AssignTerminalsToTemplate : AssignTerminalsToTemplate<AssignTerminalsToTemplateReq, AssignTerminalsToTemplateRes>
    {
    }

    /// <summary>
    /// The template's terminals become the request's: each takes a copy of the template's configuration, to be loaded now
    /// or in the scheduled window; the terminals left out leave the template (keeping their configuration). Answers the
    /// configuration XML of each assigned terminal with a serial number, for the portal to publish.
    /// </summary>
    public class AssignTerminalsToTemplate<T, R> : TransformOperationBase<T, R>
        where T : AssignTerminalsToTemplateReq, new()
        where R : AssignTerminalsToTemplateRes, new()
    {
        /// <summary>
        /// Holds state from ValidateRequest to Execute within one request.
        /// </summary>
        private TerminalTemplate template;

        protected override void ValidateRequest(T requestParameter)
        {
            template = TerminalTemplateDBHelper.GetTerminalTemplate(requestParameter.TemplateId);
            if (template == null)
                throw new SOLRANEXBusinessException("The template does not exist");
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A null list means every current assignment is dropped. Distinct stops a repeated id
            // from being cloned and published twice; for example [5, 5, 7] becomes [5, 7].
            var wanted = (requestParameter.AssignedTerminals ?? new List<int>()).Distinct().ToList();
            // Read once, before any deletes, so the second loop can use this snapshot to tell
            // newly added terminals from kept ones.
            var assigned = TerminalAssignedTemplatesDBHelper.GetTemplateAssignedTerminals(template.Id);
            foreach (var left in assigned.Where(a => !wanted.Contains(a.TerminalNodeId)))
            {
                TerminalAssignedTemplatesDBHelper.Delete(left);
                var terminal = TerminalDBHelper.GetTerminal(left.TerminalNodeId);
                // The pointer is cleared only while it still names this template, so a terminal
                // already pointing at another template keeps that pointer.
                if (terminal != null && terminal.TerminalTemplateId == template.Id)
                {
                    terminal.TerminalTemplateId = null;
                    TerminalDBHelper.SaveTerminal(terminal);
                }
            }

            responseParameter.UpdatedTerminals = new List<TerminalNodesModel>();
            foreach (var nodeId in wanted)
            {
                var terminal = TerminalDBHelper.GetTerminal(nodeId);
                // Unknown node ids are skipped without an error.
                if (terminal == null)
                    continue;
                // Only a newly added terminal loses its rows for other templates, leaving it with
                // a single row, for this template. Kept terminals keep their existing row.
                if (!assigned.Any(a => a.TerminalNodeId == nodeId))
                {
                    foreach (var other in TerminalAssignedTemplatesDBHelper.GetTerminalAssignedTemplates(nodeId))
                        TerminalAssignedTemplatesDBHelper.Delete(other);
                    TerminalAssignedTemplatesDBHelper.SaveTerminalAssignedTemplate(new TerminalAssignedTemplate { TerminalNodeId = nodeId, TerminalTemplateId = template.Id });
                }
                terminal.TerminalTemplateId = template.Id;
                // Every listed terminal, kept or new, gets a new clone, so a terminal already on
                // this template also has its profile replaced.
                terminal.ConfigurationProfile_Id = ConfigurationProfilesDBHelper.CloneConfigurationProfile(template.ConfigurationProfile_Id);
                terminal.IsUpdated = false;
                terminal.IsUpdateNow = requestParameter.IsUpdateNow;
                // With IsUpdateNow the window fields are cleared. Otherwise the start date and the
                // time-of-day parts of TimeFrom and TimeTo are stored.
                terminal.UpdateStartDate = requestParameter.IsUpdateNow ? null : requestParameter.UpdateStartDate;
                terminal.UpdateTimeFrom = requestParameter.IsUpdateNow ? null : requestParameter.TimeFrom?.TimeOfDay;
                terminal.UpdateTimeTo = requestParameter.IsUpdateNow ? null : requestParameter.TimeTo?.TimeOfDay;
                TerminalDBHelper.SaveTerminal(terminal);
                // Value is the id of the clone made above, so it is never null here.
                var content = TerminalConfiguration.Publish(terminal.ConfigurationProfile_Id.Value, terminal);
                var serialNumber = TerminalConfiguration.SerialNumber(nodeId);
                // A terminal with a blank serial number is still reassigned, saved and published,
                // but it is left out of the response.
                if (!string.IsNullOrWhiteSpace(serialNumber))
                    responseParameter.UpdatedTerminals.Add(new TerminalNodesModel { ConfigurationContent = content, SerialNumber = serialNumber });
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
