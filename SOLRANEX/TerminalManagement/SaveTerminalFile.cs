/*
 * Uploads or replaces files in a configuration profile and links each new file to the profile's
 * file-type parameter. Validation requires at least one file, each with content. It also finds the
 * profile's owning terminal and the first parameter of type "file". Execute handles each file in
 * list order and records a history entry for each one. It then marks the owning terminal for
 * update and returns the published configuration.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TerminalManagement
{
    public class SaveTerminalFile : SaveTerminalFile<SaveTerminalFileReq, SaveTerminalFileRes>
    {
    }

    /// <summary>
    /// Adds files to a configuration profile (a file of the same name is replaced) or changes one of its files, writes each
    /// change to the profile's history and gives the profile a new version; a terminal's configuration XML is answered
    /// for the portal to publish.
    /// </summary>
    public class SaveTerminalFile<T, R> : TransformOperationBase<T, R>
        where T : SaveTerminalFileReq, new()
        where R : SaveTerminalFileRes, new()
    {
        /// <summary>
        /// The owning terminal from ProfileOwner. It is null when the profile has no owning
        /// terminal, and then new files are not terminal-specific and no terminal is updated.
        /// </summary>
        private Terminal terminal;
        /// <summary>
        /// The profile's first "file" parameter. Every new file gets a parameter row under its
        /// reference ID.
        /// </summary>
        private Parameter filesParameter;

        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.Files == null || requestParameter.Files.Count == 0 || requestParameter.Files.Any(f => f == null || f.FileContent == null))
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            terminal = TerminalConfiguration.ProfileOwner(requestParameter.ConfigurationProfileId, requestParameter.NodeId, requestParameter.TemplateId);
            filesParameter = ParametersDBHelper.GetAllParameters(requestParameter.ConfigurationProfileId).FirstOrDefault(p => p.Type == "file");
            if (filesParameter == null)
                throw new SOLRANEXBusinessException("The configuration has no files parameter");
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var profileId = requestParameter.ConfigurationProfileId;
            foreach (var file in requestParameter.Files)
            {
                // A file with an ID is looked up within this profile, node and template. A file
                // without an ID is matched by name within the profile, so uploading an existing
                // name replaces that file.
                var stored = file.ID > 0
                    ? TerminalFilesDBHelper.GetTerminalFile(file.ID, profileId, requestParameter.NodeId, requestParameter.TemplateId)
                    : TerminalFilesDBHelper.GetTerminalFile(profileId, file.FileName);
                // An unknown ID stops the request, and files earlier in the list stay saved.
                if (file.ID > 0 && stored == null)
                    throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
                // The old content is described before it is overwritten, so the history shows both
                // the before and after states.
                var oldValue = stored == null ? null : Describe(stored.FileContent);
                if (stored != null)
                {
                    stored.FileContent = file.FileContent;
                    stored.UploadDate = DateTime.Now;
                    // A category of 0 or below keeps the stored category.
                    if (file.TerminalFileCategoryId > 0)
                        stored.TerminalFileCategoryId = file.TerminalFileCategoryId;
                    TerminalFilesDBHelper.SaveTerminalFile(stored);
                }
                else
                {
                    file.UploadDate = DateTime.Now;
                    file.IsTerminalSpecific = terminal != null;
                    // The new file's ID is stored back on the posted object and becomes the value
                    // of its parameter row.
                    file.ID = (int)TerminalFilesDBHelper.SaveTerminalFile(file);
                    ConfigurationProfileParamtersDBHelper.SaveConfigurationProfileParamter(new ConfigurationProfileParamter
                    {
                        ConfigurationProfileId = profileId, ParameterId = filesParameter.RefrenceId, ParamterValue = file.ID.ToString()
                    });
                }
                // The entry is labelled "File added" or "File changed" and uses the stored file's
                // name when one exists.
                TerminalConfiguration.RecordChange(profileId, stored == null ? "File added" : "File changed", (stored ?? file).FileName,
                    oldValue, Describe(file.FileContent), requestParameter.SessionIdentifier, requestParameter.IPAddress, requestParameter.UserId,
                    requestParameter.UserName ?? profile?.UserName);
            }
            if (terminal != null)
            {
                // Only IsUpdated is reset here; the update schedule is left as it is.
                terminal.IsUpdated = false;
                TerminalDBHelper.SaveTerminal(terminal);
                responseParameter.SerialNumber = TerminalConfiguration.SerialNumber(terminal.NodeId);
            }
            responseParameter.ConfigurationContent = TerminalConfiguration.Publish(profileId, terminal);
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>A file's content as the history shows it: its length and the start of its hex form.</summary>
        private static string Describe(byte[] content)
        {
            var hex = HexConverter.ByteArrayToString(content ?? new byte[0]);
            return $"{content?.Length ?? 0} bytes: {(hex.Length > 64 ? hex.Substring(0, 64) + "..." : hex)}";
        }
    }
}
