using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.TerminalManagement
{
    /// <summary>
    /// What the terminal operations share: the merchants a terminal serves as the portal sends them, a terminal's new
    /// configuration profile, and a profile's new version (for a terminal: the configuration XML it downloads, whose MD5s
    /// TerminalLogin hands it).
    /// </summary>
    internal static class TerminalConfiguration
    {
        /// <summary>
        /// Shared with ValidateAcquirerTerminalId so both report the same message.
        /// </summary>
        public const string AcquirerTerminalIdExists = "The acquirer terminal ID is already used by another terminal of the bank";

        /// <summary>A new profile holding a copy of the template's values (the parameters' default values without one).</summary>
        public static int NewProfile(int? templateId)
        {
            var template = templateId.HasValue ? TerminalTemplateDBHelper.GetTerminalTemplate(templateId.Value) : null;
            // A missing template and a template without a profile both clone profile 0.
            return ConfigurationProfilesDBHelper.CloneConfigurationProfile(template?.ConfigurationProfile_Id ?? 0);
        }

        /// <summary>Gives the profile a new version; for a terminal returns its configuration XML.</summary>
        public static string Publish(int profileId, Terminal terminal)
        {
            var profile = ConfigurationProfilesDBHelper.GetConfigurationProfile(profileId);
            // A new GUID on every publish, so the version differs from every earlier one even when
            // no value changed.
            profile.ConfigurationVersion = Guid.NewGuid().ToString();
            profile.LastModifiedDate = DateTime.Now;
            string content = null;
            if (terminal != null)
            {
                // Only the primary merchant's id goes into the XML. With no primary link, null is
                // passed.
                var primary = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(terminal.NodeId).FirstOrDefault(m => m.IsPrimary);
                var merchant = primary == null ? null : MerchantDBHelper.GetMerchant(primary.MerchantRefId);
                // Both ids are written as whole numbers with no group separators, whatever the
                // server culture.
                content = ConfigurationProfilesDBHelper.ExportConfigurationXML(profileId, terminal.TerminalId.ToString("0", CultureInfo.InvariantCulture),
                    merchant?.MerchantId.ToString("0", CultureInfo.InvariantCulture));
                // The MD5s are taken over the XML's ASCII bytes, and the compressed MD5 over those
                // bytes after Compressdata.
                var bytes = Encoding.ASCII.GetBytes(content);
                profile.VersionMd5 = DataUtility.GetHashFromFile(bytes);
                profile.CompressedVersionMd5 = DataUtility.GetHashFromFile(bytes.Compressdata());
            }
            // For a template only the version and date change, and its MD5s stay as they were.
            ConfigurationProfilesDBHelper.SaveConfigurationProfile(profile);
            return content;
        }

        /// <summary>
        /// The terminal serves the primary merchant and the allowed ones (merchant ref ids), each on the branch chosen for it
        /// ("merchantRefId-branchId"); the links to other merchants go.
        /// </summary>
        public static void SaveMerchants(int nodeId, int primaryMerchantRefId, string[] allowedMerchants, string[] branches)
        {
            // The primary always comes first. Non-numeric, non-positive and repeated entries are
            // dropped, e.g. primary 7 with ["7","x","0","9","9"] gives [7, 9].
            var wanted = new List<int> { primaryMerchantRefId };
            foreach (var value in allowedMerchants ?? new string[0])
            {
                if (int.TryParse(value, out var refId) && refId > 0 && !wanted.Contains(refId))
                    wanted.Add(refId);
            }
            var current = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(nodeId) ?? new List<TerminalMerchantDetails>();
            // Links to merchants no longer wanted are deleted before the wanted ones are saved.
            foreach (var link in current.Where(c => !wanted.Contains(c.MerchantRefId)))
                TerminalMerchantDBHelper.DeleteTerminalMerchant(link);
            foreach (var refId in wanted)
            {
                // An existing link is updated; otherwise a new one is made.
                var link = (TerminalMerchant)current.FirstOrDefault(c => c.MerchantRefId == refId) ?? new TerminalMerchant { NodeId = nodeId, MerchantRefId = refId };
                link.IsPrimary = refId == primaryMerchantRefId;
                // The first entry whose text before the dash is the ref id wins, e.g. "9-15" gives
                // merchant 9 branch 15. With no such entry, or a branch that is not a number, the
                // link's branch is cleared.
                var branch = (branches ?? new string[0]).Select(b => b.Split('-')).FirstOrDefault(b => b.Length == 2 && b[0] == refId.ToString());
                link.MerchantBranchId = branch != null && long.TryParse(branch[1], out var branchId) ? branchId : (long?)null;
                TerminalMerchantDBHelper.SaveTerminalMerchant(link);
            }
        }

        /// <summary>
        /// The terminal (null for a template) whose configuration profile the request changes; refuses a profile that is
        /// not the terminal's (nodeId) or the template's.
        /// </summary>
        public static Terminal ProfileOwner(int profileId, int nodeId, long templateId)
        {
            // Given a node, the profile must be that terminal's. There is no fallback to the
            // template check.
            if (nodeId > 0)
            {
                var terminal = TerminalDBHelper.GetTerminal(nodeId);
                if (terminal != null && terminal.ConfigurationProfile_Id == profileId)
                    return terminal;
            }
            else if (profileId > 0 && TerminalTemplateDBHelper.GetTerminalTemplateByCFP(profileId) is TerminalTemplate template
                     && (templateId <= 0 || template.Id == templateId))
            {
                return null;
            }
            throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
        }

        /// <summary>Writes one change of the profile to its history.</summary>
        public static void RecordChange(int profileId, string actionName, string label, string oldValue, string newValue,
            string sessionId, string ipAddress, int userId, string userName)
        {
            ConfigHistoryDBHelper.SaveConfigHistory(profileId, new Common.DbPropertyLayer.SearchConfigHistory
            {
                ActionName = actionName, Label = label, OldValue = oldValue, NewValue = newValue, UserName = userName
            }, sessionId, ipAddress, userId);
        }

        /// <summary>
        /// Null when no stock item is linked to the node.
        /// </summary>
        public static string SerialNumber(int nodeId)
        {
            return InventoryTerminalDBHelper.GetInventoryTerminalByNodeId(nodeId)?.SerialNumber;
        }
    }
}
