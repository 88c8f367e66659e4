/*
 * Handles a terminal's login request and builds the reply that tells the terminal its merchants,
 * open batches, last transaction numbers and any configuration or application update it should
 * fetch. Execute looks up the terminal by node id, checks its configuration profile, merchants,
 * status and bank, then validates the user's credentials and status. Each failure path sets a
 * response code and message, serializes the response into InternalResponse and saves a
 * communication log before returning. Only a full pass reaches GetTerminalUpdates, which fills the
 * success reply and may open merchant batches. It then queues a Hangfire job to stamp the user's
 * last activity.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages;
using Framework.Core;
using Framework.Manager;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using Common.Message.BEEMessages;
using System.Web.Security;
using Hangfire;
using System.Globalization;
using SOLRANEX.DBHelper;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Login operation for a terminal, generic over the request and response models so the base
    /// operation class can run it. The terminal field is set inside Execute and read by
    /// FillCommunicationLogObj, so logs built during a request carry that request's terminal.
    /// </summary>
    public class TerminalLogin<T, R> : CubeOperationBase<T, R>
        where T : TerminalLoginModel, new()
        where R : TerminalLoginResponse, new()
    {
        private decimal terminalId;

        /// <summary>
        /// Terminal found for the request's node id. It stays null when the lookup fails, and
        /// FillCommunicationLogObj then logs no node id.
        /// </summary>
        private Terminal terminal;

        /// <summary>
        /// Builds the log entry from the current time and the node id of the terminal loaded by
        /// Execute. It does not read the request argument.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            CommunicationLog communicationLog = new CommunicationLog
            {
                RequestDateTime = DateTime.Now.ToString(),
                TerminalNodeId = terminal == null ? (int?)null : terminal.NodeId
            };
            return communicationLog;
        }

        /// <summary>
        /// Checks run in a fixed order: terminal exists, profile exists, merchants active, terminal
        /// status, bank active, credentials, user status. The first failure ends the call with its
        /// own response code: "05" for an unknown terminal, "01" for wrong credentials with trials
        /// left, and "02" or the configured error code for blocking cases. Every exit serializes
        /// the response and saves a communication log.
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {

            #region Variable declarations

            Int64 communicationLogId = -1;
            // The password is copied out and blanked on the request before serialization, so
            // InternalRequest never holds it. The local copy is used later for
            // Membership.ValidateUser.
            string password = requestParameter.Password;
            requestParameter.Password = string.Empty;
            InternalRequest = JsonConvert.SerializeObject(requestParameter);

            UserProfile user;

            #endregion

            var nodeID = Convert.ToInt32(requestParameter.nodeID);
            terminal = TerminalDBHelper.GetTerminal(nodeID);
                // An unknown node id skips all checks and falls to the "05" TerminalNotExist reply
                // at the end.
                if (terminal != null)
                {
                    terminalId = terminal.TerminalId;
                    ConfigurationProfile configurationProfile = null;
                    // A terminal with no profile id, or an id whose profile is not found, gets the
                    // "02" TerminalNotActived reply.
                    if (terminal.ConfigurationProfile_Id != null)
                        configurationProfile = ConfigurationProfilesDBHelper.GetConfigurationProfile(terminal.ConfigurationProfile_Id.Value);
                    if (configurationProfile != null)
                    {
                        var allowedMerchants = MerchantDBHelper.GetTerminalAllowedMerchants(terminal.NodeId);
                        try
                        {
                            // Login needs at least one allowed merchant with IsTerminalsActive
                            // set; a null or empty list counts as none.
                            if (allowedMerchants == null || allowedMerchants.Count == 0 || !allowedMerchants.Any(tm => tm.IsTerminalsActive))
                            {
                                responseParameter.RespCode = MwServerConstants.ErrorResponseCode;
                                responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.MaxInCorrect);
                            }
                            else
                            {
                                // Suspended and Inactive set an error but do not return here. The
                                // bank check below still runs, and an inactive bank replaces the
                                // terminal's message with BankNotActive.
                                TerminalStatus terminalStatus = (TerminalStatus)terminal.Status;
                                if (terminalStatus == TerminalStatus.Suspended)
                                {
                                    responseParameter.RespCode = MwServerConstants.ErrorResponseCode;
                                    responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.TerminalSuspended);
                                }
                                else if (terminalStatus == TerminalStatus.Inactive)
                                {
                                    responseParameter.RespCode = MwServerConstants.ErrorResponseCode;
                                    responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.TerminalBlocked);
                                }

                                // The bank is judged only from the first allowed merchant, and
                                // only when that merchant has a bank id.
                                Merchant firstMerchant = allowedMerchants.FirstOrDefault();
                                if (firstMerchant != null && firstMerchant.BankId.HasValue)
                                {
                                    Bank bank = BankDBHelper.GetBank(firstMerchant.BankId.Value);
                                    if (bank != null && !bank.IsActive)
                                    {
                                        responseParameter.RespCode = MwServerConstants.ErrorResponseCode;
                                        responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.BankNotActive);
                                    }
                                }
                            }

                            // Any check above that set both a code and a message ends the login
                            // here. If both are still null, the flow goes on to the credentials.
                            if (responseParameter.RespCode != null && responseParameter.Message != null)
                            {
                                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                                CommunicationLog communicationLogResponseDetails = FillCommunicationLogObj(requestParameter);
                                SaveCommunicationLogsAndExceptionLogs(communicationLogResponseDetails, out communicationLogId);
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception in the checks above is recorded for the exception log,
                            // and login then proceeds to the credential check rather than failing.
                            ListExceptionDetails.Add(new ExceptionDetails(ex));
                        }


                        string userId = Convert.ToString(requestParameter.UserId);

                        bool userLoggin = Membership.ValidateUser(userId, password);
                        user = UserProfileDBHelper.GetUserProfileByUserName(userId);
                        // A missing profile, a profile bound to another terminal node, or a wrong
                        // password all get the same reply. This does not reveal which of them
                        // failed.
                        if (user == null || user.TerminalNodeId != terminal.NodeId || !userLoggin)
                        {
                            // The terminal reports its own trial count. For example, LoginTrials 2
                            // gives "01" so it can retry, while 3 or more marks the terminal
                            // Inactive, saves it and answers "02" TerminalBlocked.
                            if (requestParameter.LoginTrials < 3)
                            {
                                responseParameter.RespCode = "01";
                                responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.CubeUserOrPasswordIsIncorrect);
                            }
                            else
                            {
                                terminal.Status = (int)TerminalStatus.Inactive;
                                TerminalDBHelper.SaveTerminal(terminal);
                                responseParameter.RespCode = "02";
                                responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.TerminalBlocked);
                            }
                            InternalResponse = JsonConvert.SerializeObject(responseParameter);

                            CommunicationLog communicationLogResponseDetails = FillCommunicationLogObj(requestParameter);
                            SaveCommunicationLogsAndExceptionLogs(communicationLogResponseDetails, out communicationLogId);

                            return;
                        }

                        // Each blocking user status gets code "02" with its own message. A status
                        // outside these four lets the login proceed.
                        if (user.Status == (int)UserStatus.InActive)
                        {
                            responseParameter.RespCode = "02";
                            responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.UserIsBlocked);

                            InternalResponse = JsonConvert.SerializeObject(responseParameter);
                            CommunicationLog communicationLogResponseDetails = FillCommunicationLogObj(requestParameter);
                            SaveCommunicationLogsAndExceptionLogs(communicationLogResponseDetails, out communicationLogId);
                            return;
                        }
                        else if (user.Status == (int)UserStatus.WaitingPasswordChange)
                        {
                            responseParameter.RespCode = "02";
                            responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.ChangePasswordFirst);

                            InternalResponse = JsonConvert.SerializeObject(responseParameter);
                            CommunicationLog communicationLogResponseDetails = FillCommunicationLogObj(requestParameter);
                            SaveCommunicationLogsAndExceptionLogs(communicationLogResponseDetails, out communicationLogId);
                            return;

                        }
                        else if (user.Status == (int)UserStatus.Locked)
                        {
                            responseParameter.RespCode = "02";
                            responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.UserIsLocked);

                            InternalResponse = JsonConvert.SerializeObject(responseParameter);
                            CommunicationLog communicationLogResponseDetails = FillCommunicationLogObj(requestParameter);
                            SaveCommunicationLogsAndExceptionLogs(communicationLogResponseDetails, out communicationLogId);
                            return;
                        }
                        else if (user.Status == (int)UserStatus.Deleted)
                        {
                            responseParameter.RespCode = "02";
                            responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.UserIsDeleted);

                            InternalResponse = JsonConvert.SerializeObject(responseParameter);
                            CommunicationLog communicationLogResponseDetails = FillCommunicationLogObj(requestParameter);
                            SaveCommunicationLogsAndExceptionLogs(communicationLogResponseDetails, out communicationLogId);
                            return;
                        }


                        // Fills the success reply. It reads allowedMerchants and the profile
                        // loaded earlier, and may write terminal and batch records.
                        GetTerminalUpdates(requestParameter, responseParameter, terminal, allowedMerchants, configurationProfile);

                        InternalResponse = JsonConvert.SerializeObject(responseParameter);
                        CommunicationLog communicationLogResponseDetails2 = FillCommunicationLogObj(requestParameter);
                        SaveCommunicationLogsAndExceptionLogs(communicationLogResponseDetails2, out communicationLogId);


                        //Update UserLastActivityDate
                        BackgroundJob.Enqueue(() => UpdateUserStatus(user.UserId));

                    }
                    else
                    {
                        responseParameter.RespCode = "02";
                        responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.TerminalNotActived);

                        InternalResponse = JsonConvert.SerializeObject(responseParameter);
                        CommunicationLog communicationLogResponseDetails = FillCommunicationLogObj(requestParameter);
                        SaveCommunicationLogsAndExceptionLogs(communicationLogResponseDetails, out communicationLogId);
                    }

                }
                else
                {
                    responseParameter.RespCode = "05";
                    responseParameter.Message = GetErrorMessage((int)ErrorMessagesEnum.TerminalNotExist);
                    InternalResponse = JsonConvert.SerializeObject(responseParameter);
                    CommunicationLog communicationLogResponseDetails = FillCommunicationLogObj(requestParameter);
                    SaveCommunicationLogsAndExceptionLogs(communicationLogResponseDetails, out communicationLogId);
                }
        }

        #region private 

        /// <summary>
        /// Builds the success reply with code "00" and a yyMMddHHmmss timestamp. It adds one entry
        /// per active merchant with batch and STAN data. It then decides whether the terminal
        /// should download a new configuration or application. Both downloads are offered only when
        /// isUpdating is true and the terminal's reported version differs.
        /// </summary>
        private void GetTerminalUpdates(T requestParameter, R responseParameter, Terminal terminal,
            List<Merchant> allowedMerchants, ConfigurationProfile profile)
        {
            responseParameter.RespCode = "00";
            responseParameter.CurrentDateTime = DateTime.Now.ToString("yyMMddHHmmss");

            // The port defaults to "0" and is replaced only by a non-blank configured value.
            responseParameter.ApplicationFilePort = (0).ToString();
            string port = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.TerminalAppFilePort);
            if (!string.IsNullOrWhiteSpace(port))
            {
                responseParameter.ApplicationFilePort = port;
            }
            //TMS Update from CUBE User Screen UC07
            var activeMerchants = allowedMerchants.Where(tm => tm.IsTerminalsActive).ToList();
            List<LoginResponseMerchant> merchants = new List<LoginResponseMerchant>();
            if (activeMerchants.Count > 0)
            {
                // IsPM and IsIC are sent as "1"/"0". IsWE is bool.ToString, so it is
                // "True"/"False".
                merchants = activeMerchants.ConvertAll(tm => new LoginResponseMerchant()
                {
                    TerminalId = terminal.TerminalId.ToString(CultureInfo.InvariantCulture),
                    MerchantId = tm.MerchantId.ToString(CultureInfo.InvariantCulture),
                    MerchantName = tm.MerchantName,
                    IsPM = tm.IsPayMobEnabled ? 1.ToString() : 0.ToString(),
                    IsWE = tm.WalletAccountId.HasValue.ToString(),
                    IsIC = tm.IsInvoiceCloud ? 1.ToString() : 0.ToString()
                });
            }

            if (merchants.Count > 0)
            {
                foreach (var loginResponseMerchant in merchants)
                {
                    // Each entry was built from activeMerchants, so matching on the id string and
                    // name finds its source merchant to get MerchantRefId.
                    var merchantRefId = activeMerchants.FirstOrDefault(p => p.MerchantId.ToString().Equals(loginResponseMerchant.MerchantId)
                                            && p.MerchantName.Equals(loginResponseMerchant.MerchantName)).MerchantRefId;
                    decimal batchId; int batchStatus;

                    GetBatchData(merchantRefId, terminal.NodeId, loginResponseMerchant, out batchId, out batchStatus);

                    loginResponseMerchant.BatchID = Convert.ToString(batchId);
                    loginResponseMerchant.BatchStatus = Convert.ToString(batchStatus);
                    // The decimal batch id is cast to int for the STAN lookup.
                    loginResponseMerchant.LastStan = GetLastStan(merchantRefId, terminal.NodeId, (int)batchId);
                }
            }
            responseParameter.Merchants = merchants.ToArray();

            bool isUpdating = false;
            // An unset IsUpdateNow counts as "update now". Otherwise updates are allowed only from
            // UpdateStartDate onward, and only while the time of day lies within
            // UpdateTimeFrom..UpdateTimeTo inclusive. For example, a window from 01:00 to 03:00
            // allows an update at 02:30 but not at 03:10. A missing start date, from time or to
            // time means no update.
            if ((terminal.IsUpdateNow.HasValue && terminal.IsUpdateNow.Value)
                || !terminal.IsUpdateNow.HasValue)
            {
                isUpdating = true;
            }
            else if (terminal.UpdateStartDate.HasValue)
            {
                if (terminal.UpdateStartDate.Value.Date <= DateTime.Now.Date)
                {
                    if (terminal.UpdateTimeFrom.HasValue)
                    {
                        if (terminal.UpdateTimeFrom.Value <= DateTime.Now.TimeOfDay)
                        {
                            if (terminal.UpdateTimeTo.HasValue)
                            {
                                if (terminal.UpdateTimeTo.Value >= DateTime.Now.TimeOfDay)
                                {
                                    isUpdating = true;
                                }
                            }
                        }
                    }
                }
            }

            // A terminal already on the profile's version gets its own version echoed, whatever
            // isUpdating is.
            if (requestParameter.ConfigVer == profile.ConfigurationVersion) //if cube have the same no no need to update
            {
                responseParameter.ConfigVer = requestParameter.ConfigVer;
            }
            else if (isUpdating)
            {
                responseParameter.ConfigVer = profile.ConfigurationVersion;
                var inventoryTerminal = InventoryTerminalDBHelper.GetInventoryTerminalByNodeId(terminal.NodeId);
                // File names come from the inventory serial number, for example serial S1 gives
                // S1.xml and S1.gz. Without a serial, only the new version number and the flash
                // message are sent.
                if (inventoryTerminal != null && !string.IsNullOrEmpty(inventoryTerminal.SerialNumber))
                {
                    var serial = inventoryTerminal.SerialNumber;
                    responseParameter.ConfigXmlpath = TerminalConfStaticParams.TMSCONF;
                    responseParameter.ConfigXmlFile = $"{serial}.xml";

                    responseParameter.ConfigCompressedpath = TerminalConfStaticParams.TMSCONF;
                    responseParameter.ConfigCompressedFile = $"{serial}.gz";

                    responseParameter.ConfigVerMD5 = profile.VersionMd5;
                    responseParameter.ConfigVerCompressedMD5 = profile.CompressedVersionMd5;
                }
                responseParameter.FlashMessage = "Updated Configuration";

            }
            else
            {
                // Outside the update window the terminal's current version is echoed, so it is not
                // told to change.
                responseParameter.ConfigVer = requestParameter.ConfigVer;
            }



            ApplicationVersion applicationVersion = null;
            if (terminal.ApplicationVersionId.HasValue)
            {
                applicationVersion = ApplicationVersionsDBHelper.GetApplicationVersion(terminal.ApplicationVersionId.Value);
            }
            // If the terminal has no application version record, no ApplicationVersion is set in
            // the reply at all.
            if (applicationVersion != null)
            {
                try
                {
                    // The terminal's reported version is compared with the record's GUID as a
                    // string. A mismatch inside the update window sends the download details;
                    // otherwise the terminal's own value is echoed.
                    if ((requestParameter.ApplicationVer != Convert.ToString(applicationVersion.VersionGuid)
                        ) && isUpdating)
                    {
                        responseParameter.ApplicationVersion = applicationVersion.VersionNo;
                        responseParameter.ApplicationVersionGUID = applicationVersion.VersionGuid;
                        responseParameter.ApplicationVersionMD5 = applicationVersion.VersionMd5;
                        responseParameter.ApplicationUrl = TerminalConfStaticParams.TMSSW;
                        responseParameter.ApplicationFile = applicationVersion.ApplicationFile;
                    }
                    else
                    {
                        responseParameter.ApplicationVersion = requestParameter.ApplicationVer;
                    }
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                }
            }

            // The first successful login after IsUpdated is cleared sets it again and stamps
            // LastUpdate. Later logins skip this save.
            if (!terminal.IsUpdated)
            {
                terminal.IsUpdated = true;
                terminal.LastUpdate = DateTime.Now;
                TerminalDBHelper.SaveTerminal(terminal);
            }
        }

        /// <summary>
        /// Returns the last STAN of the given batch as a string, or "0" when the batch id is not
        /// positive, no STAN is stored, or the stored value does not parse as an int.
        /// </summary>
        string GetLastStan(int merchantRefId, int nodeId, int batchId)
        {

            int stan = 0;

            if (batchId > 0)
            {
                string lastStan = TransactionDBHelper.GetLastStanForTransaction(merchantRefId, nodeId, batchId, null);

                if (!string.IsNullOrWhiteSpace(lastStan))
                {
                    int.TryParse(lastStan, out stan);
                }

            }
            return stan.ToString();

        }

        /// <summary>
        /// Finds the batch the terminal should use for a merchant and opens one when needed. Status
        /// 1 is written for a newly opened batch and status 0 triggers a new one. The
        /// loginResponseMerchant argument is not read.
        /// </summary>
        void GetBatchData(int merchantRefId, int nodeId, LoginResponseMerchant loginResponseMerchant, out decimal batchId, out int batchStatus)
        {
            TerminalMerchantBatch terminalMerchantBatch = TerminalMerchantBatchDBHelper.GetTerminalMerchantBatch(merchantRefId, nodeId);

            // No batch yet for this merchant and node: batch 1 is created with status 1 and saved.
            if (terminalMerchantBatch == null)
            {
                TerminalMerchantBatch firstBatch = new TerminalMerchantBatch
                {
                    NodeId = Convert.ToInt32(nodeId),
                    MerchantRefId = merchantRefId
                };
                batchId = 1;
                batchStatus = 1;
                firstBatch.BatchId = batchId;
                firstBatch.Status = batchStatus;
                firstBatch.OpenDate = DateTime.Now;
                TerminalMerchantBatchDBHelper.SaveTerminalMerchantBatch(firstBatch);
                return;
            }

            // A batch with status 0 leads to a new record with the next id. For example, batch 4
            // with status 0 gives a saved batch 5 with status 1. The increment changes only the
            // loaded object; only the new record is saved.
            if (terminalMerchantBatch.Status == 0)
            {
                TerminalMerchantBatch nextBatch = new TerminalMerchantBatch
                {
                    NodeId = Convert.ToInt32(nodeId),
                    MerchantRefId = merchantRefId
                };
                terminalMerchantBatch.BatchId++;
                batchId = terminalMerchantBatch.BatchId;
                batchStatus = 1;
                nextBatch.BatchId = batchId;
                nextBatch.Status = batchStatus;
                nextBatch.OpenDate = DateTime.Now;
                TerminalMerchantBatchDBHelper.SaveTerminalMerchantBatch(nextBatch);
                return;
            }

            // Any other status returns the existing batch unchanged.
            batchId = terminalMerchantBatch.BatchId;
            batchStatus = terminalMerchantBatch.Status;
        }
        #endregion

        #region Background Job

        /// <summary>
        /// Run by Hangfire with the user's id. A missing profile is ignored. Errors are logged and
        /// rethrown so the job is reported as failed.
        /// </summary>
        public void UpdateUserStatus(int userId)
        {
            try
            {
                UserProfile user = UserProfileDBHelper.GetUserProfile(userId, false);
                if (user != null)
                {
                    user.LastActivityDate = DateTime.Now;
                    UserProfileDBHelper.SaveUserProfile(user);
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0, null);
                throw ex;
            }
        }


        #endregion
    }








    /// <summary>
    /// Closes the generic UpdateServiceList operation over the BEE service list request and
    /// response types, adding no members.
    /// </summary>
    public class UpdateServiceList : UpdateServiceList<BEEServicesListReq, BEEServicesListRes>
    {

    }


}
