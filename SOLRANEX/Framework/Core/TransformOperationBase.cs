using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Framework.Definitions;
using Framework.Definitions.Transform;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;

namespace Framework.Core
{
    /// <summary>
    /// Base of the portal's management operations: runs ValidateRequest, BeforeExecute, Execute and AfterExecute on a
    /// request for the signed-in user and turns what goes wrong into the response's Success and Errors.
    /// </summary>
    public abstract class TransformOperationBase<T, R>
        where T : new()
        where R : new()
    {
        #region Properties

        /// <summary>Conf parameter naming the folder the CSV exports are written to.</summary>
        private const string ExportFilesPathKey = "ExportFilesPath";

        /// <summary>The signed-in user the request runs for (loaded from the request's CurrentUserId when not set by the host).</summary>
        protected UserProfile profile;

        public UserProfile CurrentUserProfile
        {
            get { return profile; }
            set { profile = value; }
        }

        /// <summary>Runs without a signed-in user.</summary>
        public virtual bool AllowAnonymous { get; set; }

        /// <summary>Runs from a background job (approval pipeline, bulk upload) rather than a portal request.</summary>
        public bool IsBackgroundTask { get; set; }

        /// <summary>Runs while the system is in maintenance mode.</summary>
        protected virtual bool IgnoreCheckMaintenanceMode
        {
            get { return false; }
        }

        /// <summary>File name (without extension) of the CSV export.</summary>
        public virtual string ReportFileName
        {
            // Drops the generic arity suffix: "SearchBank`2" gives "SearchBankReport".
            get { return GetType().Name.Split('`')[0] + "Report"; }
        }

        /// <summary>Writes the export as Unicode text that spreadsheets open with its Arabic characters.</summary>
        public virtual bool IsApplyUnicode
        {
            get { return true; }
        }

        /// <summary>Operation and action of the approval pipeline this run executes, for its audit.</summary>
        public PipelineOperations? PipelineOperation { get; set; }

        public PipelineActions? PipelineAction { get; set; }

        /// <summary>The Cube's channel id and secret key at the PWMS host.</summary>
        protected int CubePwmsChannelId
        {
            get { return PwmsChannel.ChannelId; }
        }

        protected string CubePwmsSecretKey
        {
            get { return PwmsChannel.SecretKey; }
        }

        /// <summary>The entity as it was before the run, captured by FillCurrentDataForAudit.</summary>
        protected object currentDataForAudit;

        #endregion

        #region Execution

        /// <summary>
        /// Order: null check, profile, authorization, maintenance mode, ValidateRequest,
        /// BeforeExecute, NameExportFile, Execute, AfterExecute. No exception leaves this method;
        /// each one becomes a failed response.
        /// </summary>
        public virtual R ExecuteOperation(T requestParameter)
        {
            R responseParameter = new R();
            // null when T is not a RequestBase; the checks below then treat the run as having no
            // user.
            var request = requestParameter as RequestBase;
            try
            {
                // Checked inside the try so it becomes a failed response rather than an exception
                // to the caller.
                if (requestParameter == null)
                {
                    throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
                }
                LoadProfile(request);
                // Background tasks skip both the user check and the maintenance-mode check.
                if (!AllowAnonymous && !IsBackgroundTask && profile == null)
                {
                    throw new SOLRANEXNotAuthorizedException();
                }
                if (!IgnoreCheckMaintenanceMode && !IsBackgroundTask && IsMaintenanceMode())
                {
                    throw new SOLRANEXBusinessException(BusinessExceptionConstants.MaintenanceMode);
                }
                try
                {
                    ValidateRequest(requestParameter);
                }
                catch (NullReferenceException) // a request without the part its validation reads (Bank/Save without BankConfiguration)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }
                BeforeExecute(requestParameter, responseParameter);
                // Must come before Execute, because Execute may start the export task and the
                // caller needs the file name now.
                NameExportFile(requestParameter, responseParameter);
                Execute(requestParameter, responseParameter);
                AfterExecute(requestParameter, responseParameter);
                var transformResponse = responseParameter as TransformResponseBase;
                // Success is set only when nothing set it and no errors were added.
                if (transformResponse != null && transformResponse.Success == SuccessEnum.None
                    && (transformResponse.Errors == null || transformResponse.Errors.Count == 0))
                {
                    transformResponse.Success = SuccessEnum.Success;
                }
            }
            catch (Exception ex)
            {
                OperationResult.SetFailure(responseParameter, ex, request == null ? null : request.RequestIp);
            }
            return responseParameter;
        }

        protected virtual void ValidateRequest(T requestParameter)
        {
        }

        protected virtual void BeforeExecute(T requestParameter, R responseParameter)
        {
        }

        protected abstract void Execute(T requestParameter, R responseParameter);

        protected virtual void AfterExecute(T requestParameter, R responseParameter)
        {
        }

        private void LoadProfile(RequestBase request)
        {
            // A profile set by the host is kept; only a positive user id is loaded.
            if (profile == null && request != null && request.CurrentUserId.HasValue && request.CurrentUserId.Value > 0)
            {
                profile = UserProfileDBHelper.GetUserProfile(request.CurrentUserId.Value, false);
            }
        }

        private static bool IsMaintenanceMode()
        {
            var maintenanceMode = SysConfigurationManager.GetMaintenanceMode();
            bool isOn;
            // A missing or non-boolean value counts as off.
            return maintenanceMode != null && bool.TryParse(maintenanceMode.ParamValue, out isOn) && isOn;
        }

        /// <summary>Makes the next SMS use the gateway the ActiveSMSApi conf parameter now names.</summary>
        protected static void ResetSmsApi()
        {
            SmsGateway.Reset();
        }

        #endregion

        #region Export

        /// <summary>The CSV text of the export; operations that export override it.</summary>
        public virtual StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            return new StringBuilder();
        }

        /// <summary>The name of the export file of this run, given before Execute (see NameExportFile).</summary>
        private string exportFileName;

        /// <summary>
        /// An export is written by a task the search does not wait for (SearchBank...): its file name is given to the
        /// response before Execute so that the caller gets it; CallGetAndSaveExportFile then writes the file under it.
        /// </summary>
        private void NameExportFile(T requestParameter, R responseParameter)
        {
            var exportRequest = requestParameter as TransformRequestBase;
            var exportResponse = responseParameter as TransformResponseBase;
            var getExportFile = GetType().GetMethod(nameof(GetExportFile), new[] { typeof(T), typeof(R) });
            if (exportRequest == null || !exportRequest.IsForExport || exportResponse == null
                || getExportFile == null || getExportFile.GetBaseDefinition().DeclaringType == getExportFile.DeclaringType)
                return;
            exportFileName = NewExportFileName(exportRequest);
            exportResponse.ExportFileUrl = exportFileName;
        }

        private string NewExportFileName(RequestBase request)
        {
            // For user 12 this gives "SearchBankReport_12_" followed by a millisecond timestamp
            // and ".csv"; no user id gives 0.
            return string.Format("{0}_{1}_{2:yyyyMMddHHmmssfff}.csv", ReportFileName,
                request == null || !request.CurrentUserId.HasValue ? 0 : request.CurrentUserId.Value, DateTime.Now);
        }

        /// <summary>The folder the exports are written to (conf parameter ExportFilesPath), made when missing.</summary>
        protected static string ExportFolder()
        {
            var folder = SysConfigurationManager.GetConfParameterValue(ExportFilesPathKey);
            if (string.IsNullOrWhiteSpace(folder))
            {
                // With no folder configured, exports go to the system temp folder.
                folder = Path.Combine(Path.GetTempPath(), "SOLRANEXExports");
            }
            // No-op when the folder already exists.
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Writes GetExportFile's text to a file in the export folder (conf parameter) and sets the response's ExportFileUrl.</summary>
        protected void CallGetAndSaveExportFile(T requestParameter, R responseParameter)
        {
            var content = GetExportFile(requestParameter, responseParameter) ?? new StringBuilder();
            var folder = ExportFolder();
            var request = requestParameter as RequestBase;
            // Reuses the name already returned by NameExportFile so the file matches
            // ExportFileUrl; otherwise a fresh name is made.
            var fileName = exportFileName ?? NewExportFileName(request);
            // true writes the UTF-8 byte order mark that spreadsheets use to detect the encoding.
            var encoding = IsApplyUnicode ? (Encoding)new UTF8Encoding(true) : new UTF8Encoding(false);
            File.WriteAllText(Path.Combine(folder, fileName), content.ToString(), encoding);
            var transformResponse = responseParameter as TransformResponseBase;
            if (transformResponse != null)
            {
                transformResponse.ExportFileUrl = fileName;
            }
        }

        #endregion

        #region Audit

        /// <summary>Captures the entity as it stands before the request changes it; operations under approval override it.</summary>
        public virtual void FillCurrentDataForAudit(T requestParameter)
        {
            currentDataForAudit = null;
        }

        /// <summary>Fills what the approval pipeline shows of a pending request (e.g. names of the entities it refers to); operations under approval override it.</summary>
        public virtual void FillPipelineData(T requestParameter)
        {
        }

        /// <summary>The fields the request changes against the data captured by FillCurrentDataForAudit.</summary>
        public virtual List<DataAudit> GetChangingForAudit(T requestParameter, bool notAllowLocalization, long? bankId = null)
        {
            return new List<DataAudit>();
        }

        /// <summary>
        /// Writes the audit of a change the portal made directly (the approval pipeline sets PipelineAction on the runs
        /// it makes and audits them itself): the fields GetChangingForAudit finds changed since FillCurrentDataForAudit.
        /// </summary>
        protected void SaveDirectChangeAudit(T requestParameter, PipelineOperations operation, PipelineActions action,
            long entityId, string magicField, long? bankId)
        {
            // Runs made by the pipeline carry PipelineAction and are audited there. The two lines
            // below also set it, so a second call in the same run writes nothing.
            if (PipelineAction.HasValue)
            {
                return;
            }
            PipelineOperation = operation;
            PipelineAction = action;
            SaveAuditLogData(requestParameter, profile, entityId, true, magicField, GetChangingForAudit(requestParameter, false, bankId), bankId);
        }

        /// <summary>Writes the audit of the run: who did it, from where, on what, and what it changed.</summary>
        protected void SaveAuditLogData(T requestParameter, UserProfile userProfile, long entityId, bool isSucceeded,
            string magicField = null, List<DataAudit> dataForAudit = null, long? bankId = null)
        {
            try
            {
                var request = requestParameter as RequestBase;
                var audit = new Audit
                {
                    SessionId = request == null ? null : (request.AuditLogSessionId ?? request.SessionId),
                    IpAddress = request == null ? null : request.RequestIp,
                    UserId = userProfile == null ? (request == null ? null : request.CurrentUserId) : userProfile.UserId,
                    UserName = userProfile == null ? null : userProfile.UserName,
                    Data = JsonConvert.SerializeObject(new
                    {
                        ActionDate = DateTime.Now,
                        ActionName = GetType().Name.Split('`')[0],
                        ActionValue = string.IsNullOrWhiteSpace(magicField) ? entityId.ToString() : magicField,
                        ActionType = PipelineAction.HasValue ? (int?)PipelineAction.Value : null,
                        OperationType = PipelineOperation.HasValue ? (int?)PipelineOperation.Value : null,
                        BankId = bankId,
                        IsSucceeded = isSucceeded,
                        OldDataUpdateSerialized = dataForAudit == null || !dataForAudit.Any() ? null : JsonConvert.SerializeObject(dataForAudit)
                    })
                };
                AuditsDBHelper.SaveAudit(audit);
            }
            catch (Exception ex)
            {
                // A failed audit is only logged; it never fails the operation.
                LogManager.LogException(ex);
            }
        }

        #endregion
    }
}
