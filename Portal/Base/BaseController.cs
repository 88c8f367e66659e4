using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Mvc;
using Common.Constants;
using Common.Exceptions;
using CommunicationHelper;
using CTMS.Constants;
using Framework.Definitions;
using Portal.Models;

namespace Portal.Base
{
    /// <summary>
    /// Base of the portal's controllers: the signed-in user (from the claims of CTMSCliamTypes), the secured call of the
    /// Cube through the CommunicationHelper, and the checks every screen makes (data authority, uploaded files, HTML input).
    /// </summary>
    [Authorize]
    public abstract class BaseController : Controller
    {
        private SystemUserModel currentUser;

        /// <summary>The signed-in user.</summary>
        public SystemUserModel CurrentUser => currentUser ?? (currentUser = new SystemUserModel(User));

        /// <summary>The audit session of the signed-in user (recorded with the changes he makes).</summary>
        public string AuditSessionId => CurrentUser.AuditId;

        /// <summary>The address the request came from.</summary>
        public string IpAddress => Request?.UserHostAddress;

        /// <summary>
        /// Calls the Cube with the signed-in user's identity in the request. A failure is logged and shown as a model
        /// error (and ViewBag.Error, which controllers hand on); the caller then gets no response (null), or the response
        /// with its Errors when the Cube sent them.
        /// Authority failures go on to the error handling of the portal.
        /// </summary>
        public TRes SecureExecute<TReq, TRes>(Func<TReq, TRes> execute, TReq request)
        {
            if (request is RequestBase requestBase)
            {
                var profile = CurrentUser.Profile;
                if (profile != null)
                {
                    requestBase.CurrentUserId = requestBase.CurrentUserId ?? profile.UserId;
                    requestBase.CurrentUserBankId = requestBase.CurrentUserBankId ?? profile.BankId;
                }
                requestBase.RequestIp = requestBase.RequestIp ?? Request?.UserHostAddress;
                requestBase.SessionId = requestBase.SessionId ?? CurrentUser.SessionId;
                requestBase.AuditLogSessionId = requestBase.AuditLogSessionId ?? CurrentUser.AuditId;
            }

            try
            {
                var response = execute(request);
                if (response is ResponseBase responseBase && responseBase.Errors != null)
                {
                    foreach (var error in responseBase.Errors.Where(e => !string.IsNullOrWhiteSpace(e)))
                    {
                        ModelState.AddModelError(string.Empty, error);
                        ViewBag.Error = error;
                        // After a redirect, the controller's Index shows the TempData of the controller's name.
                        TempData[GetType().ToString()] = error;
                    }
                }
                return response;
            }
            catch (DataAuthException)
            {
                throw;
            }
            catch (SOLRANEXNotAuthorizedException)
            {
                throw;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError($"{GetType().Name}: {e}");
                var message = e is CubeServerException ? "The service is not available now, please try again later." : e.Message;
                ModelState.AddModelError(string.Empty, message);
                ViewBag.Error = message;
                return default(TRes);
            }
        }

        /// <summary>
        /// Throws DataAuthException when the signed-in user may not see data of this bank / merchant / branch / terminal
        /// (an admin sees all; a bank user the data of his bank; a merchant user that of his merchant, branch or terminal).
        /// </summary>
        public void CheckDataAuth(long? accessedBankId, long? merchantRefId = null, long? merchantBranchId = null, long? nodeId = null)
        {
            if (!HasDataAuth(accessedBankId, merchantRefId, merchantBranchId, nodeId))
                throw new DataAuthException();
        }

        public bool HasDataAuth(long? bankId, long? merchantRefId = null, long? merchantBranchId = null, long? terminalNodeId = null)
        {
            var profile = CurrentUser.Profile;
            if (profile == null)
                return false;
            if (CurrentUser.IsSystemAdmin)
                return true;
            if (profile.BankId.HasValue && bankId.HasValue && profile.BankId.Value != bankId.Value)
                return false;
            if (profile.MerchantRefId.HasValue && merchantRefId.HasValue && profile.MerchantRefId.Value != merchantRefId.Value
                && !CurrentUser.IsAggregator && !CurrentUser.IsParent)
                return false;
            if (profile.MerchantBranchId.HasValue && merchantBranchId.HasValue && profile.MerchantBranchId.Value != merchantBranchId.Value)
                return false;
            if (profile.TerminalNodeId.HasValue && terminalNodeId.HasValue && profile.TerminalNodeId.Value != terminalNodeId.Value)
                return false;
            return true;
        }

        /// <summary>Only users allowed the bulk request-to-pay (claim IsBulkR2P) may use its screens.</summary>
        public void CheckR2PAuth()
        {
            if (!CurrentUser.IsBulkR2P)
                throw new SOLRANEXNotAuthorizedException();
        }

        /// <summary>
        /// The address the browser downloads an exported file from: the file name the Cube answered under the
        /// address of the Cube's export folder (appSettings ExportFilesUrl).
        /// </summary>
        public string GetExportFileUrl(string exportFileName)
        {
            if (string.IsNullOrWhiteSpace(exportFileName))
                return null;
            if (Uri.TryCreate(exportFileName, UriKind.Absolute, out var absolute) && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps))
                return exportFileName;
            var baseUrl = ConfigurationManager.AppSettings["ExportFilesUrl"];
            if (string.IsNullOrWhiteSpace(baseUrl))
                throw new ConfigurationErrorsException("appSettings ExportFilesUrl (where the exported files are served) is not set");
            return baseUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(Path.GetFileName(exportFileName));
        }

        /// <summary>
        /// Cleans every string property of the object (of the given type) of the markup that could run in a browser,
        /// keeping the safe HTML fragment.
        /// </summary>
        public void ConvertToSafeHtmlFragment(Type type, object value)
        {
            if (value == null)
                return;
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.PropertyType != typeof(string) || !property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0)
                    continue;
                var text = (string)property.GetValue(value);
                if (!string.IsNullOrEmpty(text))
                    property.SetValue(value, HtmlSanitizationLibrary.Sanitizer.GetSafeHtmlFragment(text));
            }
        }

        /// <summary>
        /// True when every uploaded file is there, not empty, at most maxSizeMB megabytes, has one of the allowed
        /// extensions and, when scanForViruses, passes the virus scan.
        /// </summary>
        public bool IsValidFile(IEnumerable<HttpPostedFileBase> files, int maxSizeMB, List<string> allowedExtensions, bool scanForViruses)
        {
            errorMessageDescription = "Please select a file.";
            if (files == null)
                return false;
            var list = files.ToList();
            if (list.Count == 0)
                return false;
            foreach (var file in list)
            {
                if (file == null || file.ContentLength <= 0)
                    return false;
                if (file.ContentLength > maxSizeMB * 1024L * 1024L)
                {
                    errorMessageDescription = string.Format("The file {0} is larger than {1} MB.", file.FileName, maxSizeMB);
                    return false;
                }
                var extension = Path.GetExtension(file.FileName ?? string.Empty);
                if (allowedExtensions != null && !allowedExtensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase)))
                {
                    errorMessageDescription = string.Format("The file {0} is not of an allowed type ({1}).", file.FileName, string.Join(", ", allowedExtensions));
                    return false;
                }
                if (scanForViruses && !IsClean(file))
                {
                    errorMessageDescription = string.Format("The file {0} did not pass the virus scan.", file.FileName);
                    return false;
                }
            }
            errorMessageDescription = null;
            return true;
        }

        /// <summary>Why the last IsValidFile check refused the upload (null when it passed).</summary>
        protected string errorMessageDescription;

        /// <summary>Scans a copy of the uploaded file with the virus scanner.</summary>
        private static bool IsClean(HttpPostedFileBase file)
        {
            var copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName ?? string.Empty));
            var position = file.InputStream.CanSeek ? file.InputStream.Position : 0;
            try
            {
                using (var target = System.IO.File.Create(copy))
                    file.InputStream.CopyTo(target);
                return new AntiVirus.Scanner().ScanAndClean(copy) == AntiVirus.ScanResult.VirusNotFound;
            }
            finally
            {
                if (file.InputStream.CanSeek)
                    file.InputStream.Position = position;
                if (System.IO.File.Exists(copy))
                    System.IO.File.Delete(copy);
            }
        }

        public bool IsValidFile(HttpPostedFileBase file, int maxSizeMB, List<string> allowedExtensions, bool scanForViruses)
        {
            return IsValidFile(new[] { file }, maxSizeMB, allowedExtensions, scanForViruses);
        }
    }
}
