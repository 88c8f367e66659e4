using System.Collections.Generic;

namespace CTMS.Constants
{
    /// <summary>
    /// The notification methods the portal's forms offer (key: SMSorEMail value, value: its text).
    /// </summary>
    public static class NotificationMethod
    {
        /// <summary>
        /// Keyed by SMSorEMail values. BOTH (3) of NotificationMethods has no entry here.
        /// </summary>
        public static readonly Dictionary<int, string> MethodData = new Dictionary<int, string>
        {
            { (int)SMSorEMail.SMS, "SMS" },
            { (int)SMSorEMail.EMail, "Email" }
        };
    }
}
