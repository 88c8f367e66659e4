/*
 * Request for one merchant's biller setup, and the reply. The reply holds the biller and category
 * names, a flow mask, the id of the account field, the services with their input fields, and the
 * accepted payment methods. Services come as a flat list rather than the nested lists of the
 * catalogue inquiry; a service's nullable ParentId can hold another service's Id.
 */
using Common.Constants;
using System.Collections.Generic;

namespace INVCHost.Messages
{
    public class FetchBillerReq : ServiceBaseRequest
    {
        public long MerchantId { get; set; }
    }

    public class FetchBillerRes : ServiceBaseResponse
    {
        public string BillerName { get; set; }
        public string CategoryName { get; set; }
        public string FlowMask { get; set; }
        /// <summary>
        /// A long field id, which can be looked up among the FieldData ids listed under Services.
        /// </summary>
        public long AccountFieldId { get; set; }
        public List<ServiceData> Services { get; set; }
        public List<PaymentMethodData> Payments { get; set; }
    }

    public class ServiceData
    {
        public long Id { get; set; }
        public long? ParentId { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Input fields for this service, each with a value, a required flag and an int Order.
        /// </summary>
        public List<FieldData> Fileds { get; set; }
    }

    public class FieldData
    {
        public long Id { get; set; }
        public string PlaceHolder { get; set; }
        public string FieldName { get; set; }
        public string DataType { get; set; }
        public string SubType { get; set; }
        public string Value { get; set; }
        public int Order { get; set; }
        public bool Required { get; set; }


    }
}
