/*
 * Creates a terminal and the records tied to it in one request. ValidateRequest checks the request
 * and loads the primary merchant into a field. It also defaults the terminal's bank to the
 * merchant's and rejects a duplicate terminal ID, a duplicate acquirer terminal ID within the
 * bank, or a duplicate user name. Execute then saves the terminal with a new configuration
 * profile, its template assignment, its merchants, an optional inventory item and an optional
 * user, and returns the published configuration. HasUser and UserName are used in both steps, so
 * the name checked for uniqueness is the same name that gets created.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Web.Security;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using CTMS.Constants;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class DeployTerminal : DeployTerminal<DeployTerminalReq, DeployTerminalRes>
    {
    }

    /// <summary>
    /// Deploys a new terminal to its primary merchant (and the allowed ones): its configuration profile (a copy of its
    /// template's), its inventory item, and when a name or mobile is given its user, whose PIN goes to the mobile by SMS.
    /// Answers the terminal's configuration XML for the portal to publish.
    /// </summary>
    public class DeployTerminal<T, R> : TransformOperationBase<T, R>
        where T : DeployTerminalReq, new()
        where R : DeployTerminalRes, new()
    {
        /// <summary>
        /// Loaded in ValidateRequest; Execute copies its id and name into the response.
        /// </summary>
        private Merchant merchant;

        protected override void ValidateRequest(T requestParameter)
        {
            var terminal = requestParameter.Terminal;
            if (terminal == null || terminal.TerminalId <= 0 || requestParameter.PrimaryMerchantRefId <= 0)
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            merchant = MerchantDBHelper.GetMerchant(requestParameter.PrimaryMerchantRefId);
            if (merchant == null)
                throw new SOLRANEXBusinessException("The primary merchant does not exist");
            // This must run before the acquirer check, which looks terminals up by bank. With no
            // bank on either the terminal or the merchant, GetValueOrDefault passes 0.
            terminal.BankId = terminal.BankId ?? merchant.BankId;
            if (TerminalDBHelper.IsExistTerminalByTerminalId(terminal.TerminalId))
                throw new SOLRANEXBusinessException("The terminal ID already exists");
            if (!string.IsNullOrWhiteSpace(terminal.AcquirerTerminalId)
                && TerminalDBHelper.GetTerminalByAcquirerTerminalId(terminal.AcquirerTerminalId, terminal.BankId.GetValueOrDefault()) != null)
                throw new SOLRANEXBusinessException(TerminalConfiguration.AcquirerTerminalIdExists);
            if (HasUser(requestParameter) && UserProfileDBHelper.GetUserProfileByUserName(UserName(requestParameter)) != null)
                throw new SOLRANEXBusinessException("User name already exists");
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var terminal = requestParameter.Terminal;
            // Any node id sent by the client is discarded. The id that SaveTerminal returns
            // replaces it and is the key for every row saved afterwards.
            terminal.NodeId = 0;
            // Created before the save so that the terminal row stores the profile id.
            // TerminalTemplateId may be null at this point.
            terminal.ConfigurationProfile_Id = TerminalConfiguration.NewProfile(terminal.TerminalTemplateId);
            terminal.Status = (int)TerminalStatus.Active;
            terminal.DeployDate = DateTime.Now;
            terminal.IsUpdated = false;
            // Null means load at once; an explicit false from the client is kept.
            terminal.IsUpdateNow = terminal.IsUpdateNow ?? true;
            terminal.IsDeleted = false;
            terminal.NodeId = TerminalDBHelper.SaveTerminal(terminal);
            if (terminal.TerminalTemplateId.HasValue)
            {
                TerminalAssignedTemplatesDBHelper.SaveTerminalAssignedTemplate(new TerminalAssignedTemplate
                {
                    TerminalNodeId = terminal.NodeId, TerminalTemplateId = terminal.TerminalTemplateId.Value
                });
            }
            TerminalConfiguration.SaveMerchants(terminal.NodeId, requestParameter.PrimaryMerchantRefId, requestParameter.AllowedMerchants,
                requestParameter.MerchantsBranch);

            // A non-positive InventoryId skips the lookup. An unknown id leaves SerialNumber unset
            // without raising an error.
            var item = requestParameter.InventoryId > 0 ? InventoryTerminalDBHelper.GetInventoryTerminal((int)requestParameter.InventoryId) : null;
            if (item != null)
            {
                item.TerminalNodeId = terminal.NodeId;
                item.DeployDate = terminal.DeployDate;
                item.StatusId = 2; // InventoryItemStatus Active (db/seed.sql)
                InventoryTerminalDBHelper.SaveInventoryTerminal(item);
                responseParameter.SerialNumber = item.SerialNumber;
            }
            // A name or a phone alone is enough to create a user.
            if (HasUser(requestParameter))
                responseParameter.TerminalUserName = CreateUser(requestParameter, terminal);

            responseParameter.ConfigurationContent = TerminalConfiguration.Publish(terminal.ConfigurationProfile_Id.Value, terminal);
            responseParameter.NodeId = terminal.NodeId;
            // MerchantId is cast to long for the response.
            responseParameter.PrimaryMerchantId = (long)merchant.MerchantId;
            responseParameter.PrimaryMerchantName = merchant.MerchantName;
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>
        /// True when FullName or Phone is non-blank.
        /// </summary>
        private static bool HasUser(T requestParameter)
        {
            return !string.IsNullOrWhiteSpace(requestParameter.FullName) || !string.IsNullOrWhiteSpace(requestParameter.Phone);
        }

        /// <summary>The terminal user signs in with his mobile number when registered by mobile, else with the terminal ID.</summary>
        private static string UserName(T requestParameter)
        {
            // RegisterUserByMobile with a blank phone falls back to the terminal ID. Format "0"
            // with the invariant culture gives digits only; for example TerminalId 12345 gives
            // "12345".
            return requestParameter.RegisterUserByMobile && !string.IsNullOrWhiteSpace(requestParameter.Phone)
                ? requestParameter.Phone.Trim()
                : requestParameter.Terminal.TerminalId.ToString("0", CultureInfo.InvariantCulture);
        }

        private string CreateUser(T requestParameter, Terminal terminal)
        {
            var userName = UserName(requestParameter);
            // Makes a 4-digit PIN: four random bytes are read as an unsigned int, taken mod 10000
            // and zero-padded. For example, 3000000042 % 10000 = 42, which gives "0042".
            var bytes = new byte[4];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            var pin = (BitConverter.ToUInt32(bytes, 0) % 10000).ToString("D4");
            MembershipCreateStatus status;
            // The user is approved at once, with no password question or answer. A failure raises
            // the status name as the business error; by this point the terminal, its merchants and
            // its inventory item have already been saved.
            Membership.CreateUser(userName, pin, requestParameter.Email, null, null, true, out status);
            if (status != MembershipCreateStatus.Success)
                throw new SOLRANEXBusinessException(status.ToString());
            UserProfileDBHelper.SaveUserProfile(new UserProfile
            {
                UserName = userName,
                FullName = requestParameter.FullName,
                Email = requestParameter.Email,
                Phone = requestParameter.Phone,
                UserType = SystemUserType.Terminal.ToString(),
                BankId = terminal.BankId,
                TerminalNodeId = terminal.NodeId,
                MerchantRefId = requestParameter.PrimaryMerchantRefId,
                NotificationMethod = requestParameter.NotificationMethod,
                Status = (int)UserStatus.Active,
                CreatedByUserId = requestParameter.CurrentUserId
            });
            // The PIN goes out only by this SMS, and only when SMS is the chosen method and a
            // phone is given. The response returns the user name but not the PIN.
            if (requestParameter.NotificationMethod == (int)SMSorEMail.SMS && !string.IsNullOrWhiteSpace(requestParameter.Phone))
            {
                // A failed send is logged and swallowed, so the deploy still reports success.
                try
                {
                    SmsGateway.Get(terminal.BankId).SendSms(requestParameter.Phone, $"Your terminal {terminal.TerminalId:0} user is {userName}, PIN {pin}",
                        "Terminal user PIN", 0, terminal.BankId);
                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex);
                }
            }
            return userName;
        }
    }
}
