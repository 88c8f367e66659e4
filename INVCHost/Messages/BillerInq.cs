/*
 * Data shapes for a biller catalogue inquiry. The request carries a version and a wallet name. The
 * response nests categories, which hold billers, which hold services, which hold input fields. A
 * service can hold child services through its own Services list, so the tree has no fixed depth.
 * The constructors of the response and record classes create empty lists, so a freshly built
 * object starts with empty collections rather than null, though a caller or deserializer may still
 * set them to null. The account and service payment detail classes at the top are not linked to
 * the catalogue tree here.
 */
using System.Collections.Generic;

namespace INVCHost.Messages
{
    public class AccountPaymentDetails
    {
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        /// <summary>
        /// Each entry pairs a decimal Amount with a Currency string; nothing here sums the entries
        /// or checks that they share a currency.
        /// </summary>
        public List<ServicePaymentDetails> Services { get; set; }
    }

    public class ServicePaymentDetails
    {
        public string Service { get; set; }
        public string ServiceAr { get; set; }
        public string ServiceInfo { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
    }

    public class BillerInq : ServiceBaseRequest
    {
        public int Version { get; set; }
        public string WalletName { get; set; }
    }

    public class BillerInqRes : ServiceBaseResponse
    {
        /// <summary>
        /// Starting with an empty list lets a handler add categories without a null check.
        /// </summary>
        public BillerInqRes()
        {
            Categories = new List<BillerCategoryRec>();
        }

        public int Version { get; set; }


        public List<BillerCategoryRec> Categories { get; set; }
    }

    public class BillerCategoryRec
    {
        public BillerCategoryRec()
        {
            this.Billers = new List<BillerRec>();
        }
        public long Id { get; set; }
        public string Name { get; set; }
        public string NameAr { get; set; }
        public string LogoUri { get; set; }
        public string BillersTitle { get; set; }
        public string BillersTitleAr { get; set; }
        public List<BillerRec> Billers { get; set; }
    }

    public class BillerRec
    {
        public BillerRec()
        {
            this.Services = new List<ServiceRec>();
        }
        public long Id { get; set; }
        public string Name { get; set; }
        public string NameAr { get; set; }
        public string MerchantId { get; set; }

        public string LogoUri { get; set; }

        public List<ServiceRec> Services { get; set; }
    }

    public class ServiceRec
    {
        /// <summary>
        /// Both lists start empty, so a service with no children or no fields exposes empty lists
        /// rather than null.
        /// </summary>
        public ServiceRec()
        {
            this.Fields = new List<FieldRec>();
            this.Services = new List<ServiceRec>();

        }
        public long Id { get; set; }
        public string Name { get; set; }
        public string NameAr { get; set; }
        public string ImgUri { get; set; }

        /// <summary>
        /// Children are of the same ServiceRec type, so code that walks the tree has to recurse
        /// until it reaches an empty Services list.
        /// </summary>
        public List<ServiceRec> Services { get; set; }

        public List<FieldRec> Fields { get; set; }
    }

    public class FieldRecBase
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// FieldRec adds display and validation hints to the id, name and value held in FieldRecBase.
    /// ConfirmInvoicePayment sends back only that base part.
    /// </summary>
    public class FieldRec : FieldRecBase
    {
        public string PlaceHolder { get; set; }
        public string PlaceHolderAr { get; set; }
        public string DataType { get; set; }
        public string SubType { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsScan { get; set; }
        public bool IsRequired { get; set; }
        /// <summary>
        /// Both lengths default to 0, and nothing here checks that MinLength is not above
        /// MaxLength.
        /// </summary>
        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public string ImgUri { get; set; }
    }
}
