/*
 * Response returning a bank's name and four subject-and-body pairs of email templates: user
 * creation, password reset, order request and order payment.
 */
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchEmailTemplateRes : TransformResponseBase
    {
        [DataMember]
        public string BankName { get; set; }

        /// <summary>
        /// Subject and body are separate strings, and any template the server leaves unset arrives
        /// as null.
        /// </summary>
        [DataMember]
        public string UserCreationSubjectEmailTemplate { get; set; }

        [DataMember]
        public string UserCreationBodyEmailTemplate { get; set; }

        [DataMember]
        public string UserResetPasswordSubjectEmailTemplate { get; set; }

        [DataMember]
        public string UserResetPasswordBodyEmailTemplate { get; set; }

        [DataMember]
        public string OrderRequestSubjectEmailTemplate { get; set; }

        [DataMember]
        public string OrderRequestBodyEmailTemplate { get; set; }

        [DataMember]
        public string OrderPaymentSubjectEmailTemplate { get; set; }

        [DataMember]
        public string OrderPaymentBodyEmailTemplate { get; set; }
    }
}
