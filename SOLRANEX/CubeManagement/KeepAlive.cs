/*
 * Handles a terminal's keep-alive call: it validates the request, records a heartbeat, checks
 * whether the terminal, its merchants and its bank may keep working, and returns any pending
 * configuration or application update. The instance fields carry state across the steps, so
 * ValidateRequest and BeforeExecute must run before Execute on the same instance. ValidateRequest
 * sets isRequestValid; BeforeExecute resolves terminalId and runs the replay and optional
 * secure-hash checks. Execute reads both, builds the response, and writes a communication log on
 * every path, including failures. On success it hands off to GetTerminalUpdates for merchant and
 * version data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRANEX.DBHelper;
using Framework.Core;
using Common.Message.CubeMessages;
using Common.DbPropertyLayer;
using Common.Constants;
using Common.Exceptions;
using Newtonsoft.Json;
using Framework.Manager;
using SOLRANEX.Security;

namespace SOLRANEX.CubeManagement
{
    public class KeepAlive : KeepAlive<KeepAliveRequest, KeepAliveResponse>
    {
    }
    /// <summary>
    /// Generic so derived operations can reuse the flow with richer request and response types, as
    /// long as they extend the keep-alive messages.
    /// </summary>
    public class KeepAlive<T, R> : CubeOperationBase<T, R> where T : KeepAliveRequest, new() where R : KeepAliveResponse, new()
    {
        /// <summary>
        /// Id of the communication log row written for this call; it stays 0 until
        /// SaveCommunicationLogsAndExceptionLogs fills it.
        /// </summary>
        private long currCommunicationLog;
        /// <summary>
        /// Starts false, so Execute rejects the call unless every validation step explicitly sets
        /// it true.
        /// </summary>
        private bool isRequestValid = false;
        /// <summary>
        /// Holds the most recent validation failure; Execute wraps it as the inner exception of the
        /// invalid-request error.
        /// </summary>
        private Exception validationEx = null;
        /// <summary>
        /// Resolved from the request's NodeId in BeforeExecute; the replay check and Execute depend
        /// on it being set first.
        /// </summary>
        private decimal terminalId = 0;
        /// <summary>
        /// Only the terminal's local transaction time goes into the log object; the base save call
        /// fills in the rest.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            return new CommunicationLog()
            {
                RequestDateTime = request.DateTimeLocalTrxn,
            };
        }
        /// <summary>
        /// Only checks that fields are present; database checks wait for BeforeExecute.
        /// </summary>
        protected override void ValidateRequest(T requestParameter)
        {
            isRequestValid = ValidateRequiredFields(requestParameter);
        }
        /// <summary>
        /// Any exception here, including an unknown terminal, is swallowed into validationEx and
        /// marks the request invalid rather than escaping.
        /// </summary>
        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            try
            {
                if (isRequestValid)
                {
                    // The NodeId is converted to Int32 here, and a value that does not convert
                    // throws, which the catch below turns into an invalid request.
                    var terminal = TerminalDBHelper.GetTerminal(Convert.ToInt32(requestParameter.NodeId));
                    if (terminal == null)
                    {
                        throw new SOLRANEXBusinessException(MwServerConstants.TerminalNotExistsError);
                    }
                    terminalId = terminal.TerminalId;

                    // Must come after terminalId is assigned, because the replay lookup is keyed
                    // by terminal and the local transaction time.
                    isRequestValid = ValidateRequestReplay(requestParameter.DateTimeLocalTrxn);
                    if (isRequestValid)
                    {
                        FillInternalRequest(requestParameter);
                        // The hash is checked only when the configuration flag is on, matching the
                        // conditional SecureHash requirement in ValidateRequiredFields.
                        if (Framework.Manager.SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                        {
                            isRequestValid = ValidateRequestSecureHash(requestParameter);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                validationEx = ex;
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                isRequestValid = false;
            }
        }
        /// <summary>
        /// Every branch serializes the response into InternalResponse and saves a communication log
        /// before it returns.
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                if (!isRequestValid)
                {
                    // The catch below compares the caught exception's message against this same
                    // constant to choose the INVALID_REQUEST text over the generic system error.
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest, validationEx);
                }
                bool IsContinueKeepAlive = true;
                #region Terminal
                // The terminal is read again by its internal id, rather than reusing the row
                // loaded during validation.
                Terminal terminal = TerminalDBHelper.GetTerminalByTerminalId(terminalId);
                if (terminal != null)
                {
                    //update terminalheartbeats table
                    TerminalsHeartBeat terminalsHeartBeat = TerminalsHeartBeatsDBHelper.GetTerminalsHeartBeat(terminal.NodeId);
                    // A missing heartbeat row is created on the first beat; later beats only
                    // refresh LastBeatTime.
                    if (terminalsHeartBeat == null)
                    {

                        terminalsHeartBeat = new TerminalsHeartBeat()
                        {
                            TerminalNodeId = terminal.NodeId,
                            LastBeatTime = DateTime.Now
                        };
                    }
                    else
                    {
                        terminalsHeartBeat.LastBeatTime = DateTime.Now;
                    }
                    // The heartbeat is saved before any status checks, so suspended, closed or
                    // unassigned terminals still record that they are alive.
                    TerminalsHeartBeatsDBHelper.SaveTerminalsHeartBeat(terminalsHeartBeat);

                    ConfigurationProfile profile = null;

                    long? ConfigurationProfile_Id = 0;
                    ConfigurationProfile_Id = terminal.ConfigurationProfile_Id;
                    // A terminal with no profile id leaves profile null and ends in the
                    // UNASSIGNED_CONFIG_PROFILE response.
                    if (ConfigurationProfile_Id != null)
                    {
                        ConfigurationProfile_Id = terminal.ConfigurationProfile_Id;

                        profile = ConfigurationProfilesDBHelper.GetConfigurationProfile((long)ConfigurationProfile_Id);
                    }
                    if (profile != null)
                    {
                        //Get Terminal Merchants
                        List<Merchant> allowedMerchants = MerchantDBHelper.GetTerminalAllowedMerchants(terminal.NodeId);
                        // The terminal counts as unassigned when no merchant is returned or none
                        // has IsTerminalsActive set.
                        if (allowedMerchants == null || allowedMerchants.Count == 0 ||
                            !allowedMerchants.Any(tm => tm.IsTerminalsActive))
                        {
                            responseParameter.RespCode = TerminalResCodes.RC02;
                            responseParameter.Message = GetErrorMessage(ErrorMessagesEnum.TERMINAL_UNASSIGNED);
                            IsContinueKeepAlive = false;
                        }
                        else
                        {
                            //Check terminal status
                            TerminalStatus status = (TerminalStatus)terminal.Status;
                            // The status checks do not stop the bank check below, so an inactive
                            // bank overwrites a SUSPENDED or CLOSED message while RespCode stays
                            // RC02.
                            if (status == TerminalStatus.SUSPENDED)
                            {
                                responseParameter.RespCode = TerminalResCodes.RC02;
                                responseParameter.Message = GetErrorMessage(ErrorMessagesEnum.TERMINAL_SUSPENDED);
                                IsContinueKeepAlive = false;
                            }
                            else if (status == TerminalStatus.CLOSED)
                            {
                                responseParameter.RespCode = TerminalResCodes.RC02;
                                responseParameter.Message = GetErrorMessage(ErrorMessagesEnum.TERMINAL_CLOSED);
                                IsContinueKeepAlive = false;
                            }
                            // Only the first allowed merchant's bank is checked; the banks of the
                            // other merchants are not looked at.
                            var mer = allowedMerchants.FirstOrDefault();
                            if (mer != null)
                            {
                                if (mer.BankId.HasValue)
                                {
                                    var Bank = BankDBHelper.GetBank(mer.BankId.Value);
                                    if (Bank != null)
                                    {
                                        if (!Bank.IsActive)
                                        {
                                            responseParameter.RespCode = TerminalResCodes.RC02;
                                            responseParameter.Message = GetErrorMessage(ErrorMessagesEnum.BANK_SUSPENDED);
                                            IsContinueKeepAlive = false;
                                        }
                                    }
                                }
                            }

                        }

                        // Blocked terminals get their log written here and return early, so the
                        // shared logging block after the region does not run a second time.
                        if (!IsContinueKeepAlive)
                        {
                            InternalResponse = JsonConvert.SerializeObject(responseParameter);
                            CommunicationLog logObj = FillCommunicationLogObj(requestParameter);
                            SaveCommunicationLogsAndExceptionLogs(logObj, out currCommunicationLog);
                            return;
                        }

                        // Reached only when the profile exists, an active merchant exists, the
                        // terminal is neither suspended nor closed, and the first merchant's bank
                        // is not inactive.
                        GetTerminalUpdates(requestParameter, responseParameter, terminal, allowedMerchants, profile);
                    }
                    else
                    {
                        // No log is written in this branch; the common block after the region
                        // serializes and saves it.
                        responseParameter.RespCode = TerminalResCodes.RC02;
                        responseParameter.Message = GetErrorMessage(ErrorMessagesEnum.UNASSIGNED_CONFIG_PROFILE);
                    }
                }
                else
                {
                    // RC05 marks an unknown terminal, as opposed to RC02 for one that is known but
                    // blocked.
                    responseParameter.RespCode = TerminalResCodes.RC05;
                    responseParameter.Message = GetErrorMessage(ErrorMessagesEnum.NOT_REGISTERED_TERMINAL);
                }
                #endregion

                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                CommunicationLog logObj2 = FillCommunicationLogObj(requestParameter);
                SaveCommunicationLogsAndExceptionLogs(logObj2, out currCommunicationLog);
            }
            catch (Exception ex)
            {
                // Failures always answer with RespCode "2", whatever the cause.
                responseParameter.RespCode = Convert.ToString(2);
                string errorMessage;
                if (ex.Message.Equals(MwServerConstants.InvalidRequest))
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.INVALID_REQUEST);
                }
                else
                {
                    errorMessage = GetErrorMessage(ErrorMessagesEnum.VAS_SYSTEM_ERROR);
                }
                responseParameter.Message = errorMessage;

                InternalResponse = JsonConvert.SerializeObject(responseParameter);
                CommunicationLog logObj1 = FillCommunicationLogObj(requestParameter);
                SaveCommunicationLogsAndExceptionLogs(logObj1, out currCommunicationLog);

                // When logging returns a positive id, that id is put in front of the message
                // through ErrorTicketFormat. The updated response is then encrypted and appended
                // to the saved communication log, but only if a log row id exists.
                long errorTicket = LogManager.LogException(ex, currCommunicationLog);
                if (errorTicket > 0)
                {
                    errorMessage = string.Format(MwServerConstants.ErrorTicketFormat, errorTicket) + ":" + errorMessage;
                    responseParameter.Message = errorMessage;
                    if (currCommunicationLog > 0)
                    {
                        var TestString = RC5DataEncryption.EncryptData(JsonConvert.SerializeObject(responseParameter));
                        LogManager.LogCommunicationMessageAsync(null, TestString, null, null, 0, null, null, null, null, 0, null,
                        currCommunicationLog);
                    }
                }
            }
        }
        /// <summary>
        /// Builds the success payload: the active merchant list, configuration version handling and
        /// application version handling, and it marks the terminal as updated the first time it
        /// succeeds.
        /// </summary>
        private void GetTerminalUpdates(T requestParameter, R responseParameter, Terminal terminal,
            List<Merchant> allowedMerchants, ConfigurationProfile profile)
        {
            responseParameter.RespCode = "00";

            // The same IsTerminalsActive filter as in Execute, so inactive merchant links never
            // reach the terminal.
            var Merchants = allowedMerchants.Where(tm => tm.IsTerminalsActive).ToList();
            List<LoginResponseMerchant> loginResponseMerchants = new List<LoginResponseMerchant>();
            if (Merchants.Count > 0)
            {
                // IsPM becomes "1" or "0", while IsWE becomes bool.ToString(), which gives "True"
                // or "False".
                loginResponseMerchants = Merchants.ConvertAll(tm =>
                  new LoginResponseMerchant
                  {
                      TerminalId = terminal.TerminalId.ToString(),
                      MerchantId = tm.MerchantId.ToString(),
                      MerchantName = tm.MerchantName,
                      IsPM = tm.IsPayMobEnabled ? 1.ToString() : 0.ToString(),
                      IsWE = tm.WalletAccountId.HasValue.ToString(),
                  });
            }

            responseParameter.Merchants = loginResponseMerchants.ToArray();
            bool updateNow = false;

            // A null IsUpdateNow counts as an immediate update. Otherwise the schedule applies:
            // with start date yesterday, window 02:00–04:00 and current time 03:00, updateNow
            // becomes true; at 05:00, or with no window times set, it stays false.
            if ((terminal.IsUpdateNow.HasValue && terminal.IsUpdateNow.Value) ||
                (!terminal.IsUpdateNow.HasValue))
            {
                updateNow = true;
            }
            else if (terminal.UpdateStartDate.HasValue)
            {
                //Check the Terminal if Update Configuration
                if (terminal.UpdateStartDate.Value.Date <= DateTime.Now.Date)
                {
                    if (terminal.UpdateTimeFrom != null && terminal.UpdateTimeFrom.Value <= DateTime.Now.TimeOfDay)
                    {
                        if (terminal.UpdateTimeTo != null && terminal.UpdateTimeTo.Value >= DateTime.Now.TimeOfDay)
                        {
                            updateNow = true;
                        }
                    }
                }
            }

            // When the versions match, the terminal's own version is echoed back. A newer profile
            // version is sent only when updateNow is true; otherwise the old version is echoed, so
            // the terminal waits for its window.
            if (requestParameter.ConfigVer == profile.ConfigurationVersion)
            {
                responseParameter.ConfigVer = requestParameter.ConfigVer;
            }
            else if (updateNow)
            {
                responseParameter.ConfigVer = profile.ConfigurationVersion;
                InventoryTerminal invterm = InventoryTerminalDBHelper.GetInventoryTerminalByNodeId(terminal.NodeId);
                // File names come from the inventory serial number, so serial ABC123 gives
                // ABC123.xml and ABC123.gz. Without a serial, only the version and flash message
                // are sent.
                if (invterm != null && !string.IsNullOrEmpty(invterm.SerialNumber))
                {
                    string sernum = invterm.SerialNumber;
                    responseParameter.ConfigXmlpath = TerminalConfStaticParams.TMSCONF;
                    responseParameter.ConfigXmlFile = sernum + ".xml";
                    responseParameter.ConfigCompressedpath = TerminalConfStaticParams.TMSCONF;
                    responseParameter.ConfigCompressedFile = sernum + ".gz";
                    responseParameter.ConfigVerMD5 = profile.VersionMd5;
                    responseParameter.ConfigVerCompressedMD5 = profile.CompressedVersionMd5;
                }
                responseParameter.FlashMessage = "Updated Configuration";
            }
            else
            {
                responseParameter.ConfigVer = requestParameter.ConfigVer;
            }

            ApplicationVersion applicationVersion = null;
            if (terminal.ApplicationVersionId != null)
            {
                applicationVersion = ApplicationVersionsDBHelper.GetApplicationVersion((long)terminal.ApplicationVersionId);
            }

            if (applicationVersion != null)
            {
                try
                {
                    // The terminal reports its version as a GUID string. Full download details are
                    // returned only when that GUID differs from the assigned version and updateNow
                    // holds; otherwise the reported value is echoed.
                    if ((requestParameter.ApplicationVer != Convert.ToString(applicationVersion.VersionGuid)) &
                        updateNow)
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
                    // A failure while filling version fields is recorded, but the keep-alive still
                    // succeeds.
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                }
            }

            // The terminal row is saved only on the first successful keep-alive after IsUpdated
            // was cleared; later calls skip the write.
            if (!terminal.IsUpdated)
            {
                terminal.IsUpdated = true;
                terminal.LastUpdate = DateTime.Now;
                TerminalDBHelper.SaveTerminal(terminal);
            }
        }
        /// <summary>
        /// Missing field names are collected with leading commas and then trimmed, so a missing
        /// hash yields just the SecureHash name in the error.
        /// </summary>
        private bool ValidateRequiredFields(KeepAliveRequest request)
        {
            try
            {
                string missingFields = string.Empty;

                if (string.IsNullOrWhiteSpace(request.NodeId.ToString()))
                {
                    missingFields = missingFields + "," + MwServerConstants.CardAcceptorTerminalID;
                }

                // SecureHash is required only when secure hashing is enabled in system
                // configuration.
                if (SysConfigurationManager.GetConfParamBool(ConfParameterConstants.SecureHashEnabled))
                {
                    if (string.IsNullOrWhiteSpace(request.SecureHash))
                    {
                        missingFields = missingFields + "," + MwServerConstants.SecureHash;
                    }
                }
                if (!string.IsNullOrWhiteSpace(missingFields))
                {
                    missingFields = missingFields.Trim(new char[] { ',' });
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, missingFields));
                }
                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                LogManager.LogException(ex);
                return false;
            }
        }
        /// <summary>
        /// Returns false instead of throwing. A request whose terminal and local time were already
        /// logged is rejected as already executed.
        /// </summary>
        private bool ValidateRequestReplay(string requestDateTime)
        {
            try
            {
                if (CommunicationLogDBHelper.CheckRequestReplay(terminalId, requestDateTime))
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.RequestAlreadyExecuted);
                }
                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                LogManager.LogException(ex);
                return false;
            }
        }
        /// <summary>
        /// Recomputes the hash from the node id and local transaction time using the shared
        /// terminal secret key, then compares it exactly with the value the terminal sent.
        /// </summary>
        private bool ValidateRequestSecureHash(KeepAliveRequest transaction)
        {
            try
            {
                Dictionary<string, string> secureHashParameters = new Dictionary<string, string>();

                secureHashParameters.Add(MwServerConstants.NID, transaction.NodeId.ToString());
                secureHashParameters.Add(MwServerConstants.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);

                string composedData = ComposeData(secureHashParameters);
                string calcSecureHash;
                try
                {
                    // Hashing failures are replaced by a generic SecureHashError, and the original
                    // exception is kept only in ListExceptionDetails.
                    calcSecureHash = SecureHash.GenerateSecureHash(composedData, MwServerConstants.TerminalSecretKey);
                }
                catch (Exception ex)
                {
                    ListExceptionDetails.Add(new ExceptionDetails(ex));
                    throw new SOLRANEXSystemException(MwServerConstants.SecureHashError);
                }

                // The comparison is an ordinal string comparison, so a hash that differs only in
                // letter case fails.
                if (transaction.SecureHash != calcSecureHash)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }
                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                ListExceptionDetails.Add(new ExceptionDetails(ex));
            }
            return false;
        }
        /// <summary>
        /// Builds a key=value query-style string sorted by key, leaving out empty or whitespace
        /// values. For example, {b:"2", a:"1", c:""} becomes "a=1&amp;b=2".
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
            {
                return string.Empty;
            }

            string strComposedData = string.Empty;

            // The sort gives the same input string no matter which order the parameters were added
            // in, which the hash comparison relies on.
            requestParameters = requestParameters.OrderBy(pair => pair.Key)
                                                 .ToDictionary(pair => pair.Key, pair => pair.Value);

            foreach (var pair in requestParameters)
            {
                if (pair.Value != null && !string.IsNullOrWhiteSpace(pair.Value))
                {
                    strComposedData += string.Format("{0}={1}&", pair.Key, pair.Value);
                }
            }

            // Trimming removes the trailing separator that the loop appends after the last pair.
            return strComposedData.Trim(new char[] { '&' });
        }
    }
}
