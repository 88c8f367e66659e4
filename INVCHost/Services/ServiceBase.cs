/*
 * Base class for request handlers. ExecuteOperation wraps a subclass's Execute with logging,
 * language selection, null and HMAC checks, and error mapping. The steps run in this order: log
 * the encrypted request and keep its log id, pick Arabic or English from a header and set the
 * thread culture, validate the request, mark the response successful, then run Execute. An
 * exception raised in these steps becomes Success false with a message and an error ticket, and
 * the encrypted response is then logged under the same id. Helpers give subclasses field lookup,
 * localized biller text in the request language, and URL resolution against the current HTTP
 * request.
 */
using Common.Constants;
using DAL;
using INVCHost.Common;
using INVCHost.Enums;
using INVCHost.Manager;
using INVCHost.Messages;
using Newtonsoft.Json;
using SOLRANEX.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Web;

namespace INVCHost.Services
{
    public abstract class ServiceBase<T, R> : IOperationsBase<T, R>
        where T : ServiceBaseRequest, new()
        where R : ServiceBaseResponse, new()
    {
        /// <summary>
        /// When true, a null request is not rejected by the null check; whether the HMAC is checked
        /// still depends on AllowAnonymous.
        /// </summary>
        protected virtual bool BypassRequestValidation { get; set; }
        protected INVLang RequestLanguage { get; set; }

        /// <summary>
        /// Holds the id returned when the request is logged. Exception logging and response logging
        /// reuse it, so all three entries can be linked. It stays 0 when logging is off.
        /// </summary>
        protected int CommunicationLogId { get; set; }
        public virtual bool AllowAnonymous { get; set; }

        /// <summary>
        /// Always true in this class. A subclass can override it to skip both request and response
        /// logging.
        /// </summary>
        public virtual bool EnableLog
        {
            get { return true; }
        }

        /// <summary>
        /// Recomputes the hash from GetRequestHashData and the shared secret, then compares it to
        /// the client's hmac with an exact string match, so any difference in case or encoding also
        /// fails. ExecuteOperation turns the thrown exception into a failed response.
        /// </summary>
        private void CheckHmac(T request)
        {
            var secretKey = INVConstants.INVSecretKey;
            string secureHash = GenerateRequestSecureHash(request, secretKey);
            if (secureHash != request.hmac)
            { throw new InvoiceCloudException(ErrorMessagesEnum.NotValidatedRequest); }
        }

        public virtual R ExecuteOperation(T request)
        {
            var response = new R();
            try
            {
                //validate Request
                if (EnableLog)
                {
                    var logRequest = JsonConvert.SerializeObject(request);
                    CommunicationLogId = LogManager.LogCommunicationMessage(RC5DataEncryption.EncryptData(logRequest), null, null, null, 0, 0, 0, 0, 0, 0, null, 0);
                }

                // Arabic is chosen only when the header equals the INVLang.Arabic name exactly. A
                // missing or blank header, or any other value including a different casing, gives
                // English.
                var jsVersion = HttpContext.Current.Request.Headers[INVConstants.AcceptLanguageHeader];
                RequestLanguage = string.IsNullOrWhiteSpace(jsVersion) || jsVersion != INVLang.Arabic.ToString()
                    ? INVLang.English
                    : INVLang.Arabic;

                // The culture has to be set before Execute runs so that number and date formatting
                // inside the handler follow the chosen language.
                Thread.CurrentThread.CurrentCulture = GetCulture(RequestLanguage);


                if (!BypassRequestValidation && request == null)
                { throw new InvoiceCloudException(ErrorMessagesEnum.RequestIsNull); }

                if (!AllowAnonymous)
                { CheckHmac(request); }
                //END-Validate Request

                //execute service operation
                response.Success = true;
                // Success is already true when Execute runs, so a handler only has to change it on
                // failure. An exception thrown from Execute turns it back to false below.
                Execute(request, response);
                //end execute service operation
            }
            catch (InvoiceCloudException ex)
            {
                // InvoiceCloudException passes its LocalMessage to the caller, while any other
                // exception gets only the generic RequestError text.
                response.Success = false;
                response.Message = ex.LocalMessage;
                response.ErrorTicket = LogManager.LogException(ex, CommunicationLogId);
            }
            catch (Exception ex)
            {

                response.Success = false;
                response.Message = Resources.ErrorMessages.RequestError;
                // The ticket from LogException lets a reply be matched to the logged exception
                // and, through CommunicationLogId, to the logged request.
                response.ErrorTicket = LogManager.LogException(ex, CommunicationLogId);
            }

            if (EnableLog)
            {
                var logResponse = JsonConvert.SerializeObject(response);
                // Passes CommunicationLogId so the response log refers back to the request logged
                // at the start.
                LogManager.LogCommunicationMessageAsync(null, RC5DataEncryption.EncryptData(logResponse), null, null, 0, 0, 0, 0, 0, 0, null, CommunicationLogId);
            }
            return response;
        }

        protected abstract void Execute(T request, R response);

        /// <summary>
        /// Maps the language to the culture names in INVConstants; any value other than Arabic gets
        /// the English culture.
        /// </summary>
        private CultureInfo GetCulture(INVLang lang)
        {
            return (lang == INVLang.Arabic) ?
                new CultureInfo(INVConstants.ArCulture) :
                new CultureInfo(INVConstants.EnCulture);
        }

        private string GenerateRequestSecureHash(T request, string secretKey)
        {
            return SecureHash.GenerateSecureHash(GetRequestHashData(request).ComposeData(), secretKey);
        }

        /// <summary>
        /// By default the hash covers TxnDateTime and ClientId. A subclass that overrides this has
        /// to produce the same key set the client hashes, or every request fails CheckHmac.
        /// </summary>
        protected virtual Dictionary<string, string> GetRequestHashData(T request)
        {
            return new Dictionary<string, string>
            {
                {INVConstants.TxnDateTime, request.TxnDateTime},
                {INVConstants.ClientId, request.ClientId}
            };
        }


        /// <summary>
        /// Convenience overload that discards the ServiceField out value.
        /// </summary>
        protected string GetFieldValue(long serviceId, List<FieldData> fields, FieldsEnum fieldName, InvoiceCloudEntities ctx)
        {
            ServiceField _;
            return GetFieldValue(serviceId, fields, fieldName, ctx, out _);
        }

        /// <summary>
        /// Finds the first ServiceField of the service whose field name matches the enum name,
        /// ignoring case and surrounding spaces, then returns the value of the first posted field
        /// with that FieldId. For instance, for a member named Ref, a stored name " REF " matches.
        /// It returns an empty string when there is no definition, when fields is null, or when no
        /// posted field has that id. The out value is set before the fields check, so it can be
        /// non-null even when the result is empty.
        /// </summary>
        protected string GetFieldValue(long serviceId, List<FieldData> fields, FieldsEnum fieldName, InvoiceCloudEntities ctx, out ServiceField serviceField)
        {
            string strFieldName = fieldName.ToString();
            var _serviceField = ctx.ServiceFields.FirstOrDefault(f => f.ServiceId == serviceId && f.Field.Name.Trim().ToLower() == strFieldName.Trim().ToLower());
            serviceField = _serviceField;
            if (_serviceField == null || fields == null)
                return string.Empty;
            var field = fields.FirstOrDefault(f => f.Id == _serviceField.FieldId);
            if (field != null)
                return field.Value;

            return string.Empty;
        }

        /// <summary>
        /// Reads RequestLanguage, which ExecuteOperation sets before calling Execute, so calls made
        /// from Execute get text in the caller's language.
        /// </summary>
        protected string GetBillerLocalText(BillerLocalEnum resKey, int? tenantId, InvoiceCloudEntities dbContext)
        {
            return BillerLocalizationHelper.GetLocalText(resKey.ToString(), tenantId, RequestLanguage.ToString(), dbContext);
        }

        /// <summary>
        /// Returns null for blank input or on any failure, which is logged with log id 0. Absolute
        /// URLs come back unchanged. Otherwise the result of ResolveUrl gets the current request's
        /// scheme and authority in front. Example: "~/pay" with application path "/app" becomes
        /// "/app/pay", then the scheme, "://", the authority and "/app/pay".
        /// </summary>
        public static string ResolveServerUrl(string serverUrl)
        {
            if (string.IsNullOrWhiteSpace(serverUrl))
            {
                return null;
            }
            try
            {
                if (serverUrl.IndexOf("://") > -1)
                {
                    return serverUrl;
                }

                string newUrl = ResolveUrl(serverUrl);

                Uri originalUri = System.Web.HttpContext.Current.Request.Url;
                newUrl = (originalUri.Scheme + "://" + originalUri.Authority + newUrl);
                return newUrl;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0);
                return null;
            }
        }

        /// <summary>
        /// Absolute URLs containing "://" and paths that do not start with "~" come back unchanged.
        /// A leading "~" is replaced by the application path, and "//" becomes "/" in the rest, so
        /// "~//a" turns into the application path plus "/a". With no HttpContext, a "~" path throws
        /// ArgumentException, which ResolveServerUrl catches.
        /// </summary>
        public static string ResolveUrl(string originalUrl)
        {
            if (originalUrl == null)
            { return null; }

            if (originalUrl.IndexOf("://") != -1)
            { return originalUrl; }

            if (originalUrl.StartsWith("~"))
            {

                string newUrl = "";
                if (HttpContext.Current != null)
                { newUrl = HttpContext.Current.Request.ApplicationPath + originalUrl.Substring(1).Replace("//", "/"); }
                else
                { throw new ArgumentException("Invalid URL: Relative URL not allowed."); }
                return newUrl;
            }
            return originalUrl;

        }
    }
}
