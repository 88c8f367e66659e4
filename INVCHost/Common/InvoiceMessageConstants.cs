/*
 * Names the resource keys of notification templates and messages; each value repeats its
 * constant's name exactly, spelling slips included, and must match the resource key as written or
 * Get returns the key itself.
 */
namespace INVCHost
{
    /// <summary>Keys of the notification templates in Resources.NotificationMessages (InvoiceNotificationMessages.Get).</summary>
    public static class InvoiceMessageConstants
    {
        public const string EmailSubjectTemplateInitiatePayemtOrder = "EmailSubjectTemplateInitiatePayemtOrder";
        /// <summary>
        /// Pieces of the initiate-order email body, one key each: beginning, card, or, wallet,
        /// pay-on-delivery and ending parts.
        /// </summary>
        public const string EmailMessageTemplateInitiatePayemtOrderBegining = "EmailMessageTemplateInitiatePayemtOrderBegining";
        public const string EmailMessageTemplateInitiatePayemtOrderCard = "EmailMessageTemplateInitiatePayemtOrderCard";
        public const string EmailMessageTemplateInitiatePayemtOrderOr = "EmailMessageTemplateInitiatePayemtOrderOr";
        public const string EmailMessageTemplateInitiatePayemtOrderWallet = "EmailMessageTemplateInitiatePayemtOrderWallet";
        public const string EmailMessageTemplateInitiatePayemtOrderPOD = "EmailMessageTemplateInitiatePayemtOrderPOD";
        public const string EmailMessageTemplateInitiatePayemtOrderEnding = "EmailMessageTemplateInitiatePayemtOrderEnding";
        public const string EmailSubjectTemplateConfirmPayemtOrder = "EmailSubjectTemplateConfirmPayemtOrder";
        public const string EmailMessageTemplateConfirmPayemtOrder = "EmailMessageTemplateConfirmPayemtOrder";
        public const string EmailMessageTemplateConfirmPayemtOrderInstances = "EmailMessageTemplateConfirmPayemtOrderInstances";
        /// <summary>
        /// SMS templates, one key per event: initiate, initiate with MR, pay on delivery, confirm
        /// and OTP.
        /// </summary>
        public const string SMSTemplateInitiatePayemtOrder = "SMSTemplateInitiatePayemtOrder";
        public const string SMSTemplateInitiatePayemtOrderMR = "SMSTemplateInitiatePayemtOrderMR";
        public const string SMSTemplatePayOnDeliveryOrder = "SMSTemplatePayOnDeliveryOrder";
        public const string SMSTemplateConfirmPayemtOrder = "SMSTemplateConfirmPayemtOrder";
        public const string SMSTemplateOTP = "SMSTemplateOTP";
        /// <summary>
        /// These keys resolve through Get like the templates: NotificationMessages, then
        /// ErrorMessages, then appSettings, else the key itself.
        /// </summary>
        public const string OrderIsPaid = "OrderIsPaid";
        public const string NotFoundNotification = "NotFoundNotification";
        public const string InvalidOTPOrExpireDate = "InvalidOTPOrExpireDate";
        /// <summary>
        /// Email subject, email body and SMS text of one message, each a separate key.
        /// </summary>
        public const string YallaCodeEmailSubjectTemplate = "YallaCodeEmailSubjectTemplate";
        public const string YallaCodeEmailBodyTemplate = "YallaCodeEmailBodyTemplate";
        public const string YallaCodeSMSTemplate = "YallaCodeSMSTemplate";
    }
}
