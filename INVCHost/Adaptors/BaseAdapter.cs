using System;
using System.Collections.Generic;
using System.Linq;
using DAL;
using INVCHost.Common;
using INVCHost.Enums;
using INVCHost.Messages;

namespace INVCHost.Adaptors
{
    /// <summary>
    /// An online biller's adapter: FetchInvoice and InvoiceNotify pick it by the biller configuration's AdapterType,
    /// Init it with the biller, its configuration, the open context and the request's language, and ask it to
    /// Inquire or Notify.
    /// </summary>
    public abstract class BaseAdapter
    {
        protected BaseAdapter(AdapterType adapterType)
        {
            Type = adapterType;
        }

        public AdapterType Type { get; private set; }

        protected int CommunicationLogId { get; private set; }

        protected Biller SelectedBiller { get; private set; }

        protected BillerConfiguration BillerConfiguration { get; private set; }

        protected InvoiceCloudEntities DbContext { get; private set; }

        protected INVLang RequestLanguage { get; private set; }

        public static BaseAdapter CreateAdapter(AdapterType adapterType)
        {
            switch (adapterType)
            {
                case AdapterType.Online:
                    return new OnlineAdapter(adapterType);
                case AdapterType.Elmelia:
                    return new ElmeliaAdapter(adapterType);
                default:
                    throw new InvoiceCloudException(ErrorMessagesEnum.BillerConfigNotFound);
            }
        }

        public void Init(int communicationLogId, Biller selectedBiller, BillerConfiguration billerConfiguration, InvoiceCloudEntities dbContext, INVLang requestLanguage)
        {
            CommunicationLogId = communicationLogId;
            SelectedBiller = selectedBiller;
            BillerConfiguration = billerConfiguration;
            DbContext = dbContext;
            RequestLanguage = requestLanguage;
        }

        public abstract AdapterInquireRes Inquire(AdapterInquireReq request);

        public abstract AdapterNotifyRes Notify(AdapterNotifyReq request);

        /// <summary>The value the request gives to the service's field of that name ("" when none).</summary>
        protected string GetFieldValue(long serviceId, List<FieldData> fields, FieldsEnum fieldName)
        {
            string name = fieldName.ToString().Trim().ToLower();
            var serviceField = DbContext.ServiceFields.FirstOrDefault(f => f.ServiceId == serviceId && f.Field.Name.Trim().ToLower() == name);
            if (serviceField == null || fields == null)
                return string.Empty;
            var field = fields.FirstOrDefault(f => f.Id == serviceField.FieldId);
            return field != null ? field.Value : string.Empty;
        }

        /// <summary>The biller's text for the key in the request's language (or the language given: "En"/"Ar").</summary>
        protected string GetBillerLocalText(BillerLocalEnum resKey, string lang = null)
        {
            return BillerLocalizationHelper.GetLocalText(resKey.ToString(), SelectedBiller.TenantId, lang ?? RequestLanguage.ToString(), DbContext);
        }
    }
}
