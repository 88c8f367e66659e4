/*
 * Sends a portal user his credentials by e-mail, SMS or both, as his NotificationMethod says, or
 * sends nothing when it is NONE. The subject and body are read from his bank's configuration and
 * filled with his user name, full name, password and bank name.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.BankNotificationManagement;
using CTMS.Constants;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace Framework.Core
{
    /// <summary>
    /// Tells a portal user his user name and password as his NotificationMethod asks: by e-mail with his bank's
    /// UserCreation (or UserResetPassword) subject and body templates, by SMS with the body. The templates name
    /// {UserName}, {FullName}, {Password} and {BankName}.
    /// </summary>
    public static class UserCredentialsNotifier
    {
        public static void Send(UserProfile user, string password, EmailTermplateType type)
        {
            // A null NotificationMethod is taken as the enum's zero value.
            var method = (NotificationMethods)user.NotificationMethod.GetValueOrDefault();
            if (method == NotificationMethods.NONE)
            {
                return;
            }
            // Any type other than UserCreation selects the reset-password templates.
            bool creation = type == EmailTermplateType.UserCreation;
            // Without a BankId no bank is read, and {BankName} is filled with null.
            Bank bank = user.BankId.HasValue ? BankDBHelper.GetBank(user.BankId.Value) : null;
            var values = new { user.UserName, user.FullName, Password = password, BankName = bank == null ? null : bank.Name };
            string subject = NotificationTemplate.Fill(SysConfigurationManager.GetConfParameterValue(creation
                ? ConfParameterConstants.UserCreationSubjectEmailTemplate : ConfParameterConstants.UserResetPasswordSubjectEmailTemplate, user.BankId), values);
            string body = NotificationTemplate.Fill(SysConfigurationManager.GetConfParameterValue(creation
                ? ConfParameterConstants.UserCreationBodyEmailTemplate : ConfParameterConstants.UserResetPasswordBodyEmailTemplate, user.BankId), values);
            if (method == NotificationMethods.EMAIL || method == NotificationMethods.BOTH)
            {
                EmailManager.SendEmail(user.Email, subject, body, user.BankId);
            }
            if (method == NotificationMethods.SMS || method == NotificationMethods.BOTH)
            {
                // The SMS carries the same body as the e-mail, and the user name and password are
                // also passed in a BankNotificationModel.
                SmsGateway.Get(user.BankId).SendSms(user.Phone, body, subject, 0, user.BankId,
                    new BankNotificationModel { UserName = user.UserName, Password = password });
            }
        }
    }
}
