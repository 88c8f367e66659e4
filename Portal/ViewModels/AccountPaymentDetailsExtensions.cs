/*
 * Renders the accounts of a bill payment as receipt HTML: each account gives an optional title
 * line and then one line per service, each line being the same centred paragraph with its text
 * HTML-encoded. Null lists, accounts and services are skipped, so any missing part just leaves its
 * lines out.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace Portal.ViewModels
{
    /// <summary>
    /// The receipt's HTML of a bill payment's accounts (the transaction's ExtraInformation).
    /// </summary>
    public static class AccountPaymentDetailsExtensions
    {
        /// <summary>
        /// Each receipt line is this paragraph, with {0} filled by the already HTML-encoded text.
        /// </summary>
        private const string LineFormat =
            "<p class='MsoNormal LineHeightTen' align='center' style='text-align: center'>\r\n" +
            "                            <span>{0}</span></p>";

        /// <summary>Per account its name and number, then each service as "label : text" or "label : amount currency".</summary>
        public static string GetAccountPaymentsInfoHTML(this List<AccountPaymentDetails> accounts)
        {
            // A null list gives an empty string, so the receipt simply shows no account block.
            if (accounts == null)
                return string.Empty;

            var html = new StringBuilder();
            foreach (var account in accounts)
            {
                // Null entries inside the list are skipped rather than failing the whole receipt.
                if (account == null)
                    continue;

                // The title is the number alone, the name alone, or "name - number" when both are
                // set; when both are blank it is blank and no title line is written.
                var title = string.IsNullOrWhiteSpace(account.AccountNumber)
                    ? account.AccountName
                    : string.IsNullOrWhiteSpace(account.AccountName)
                        ? account.AccountNumber
                        : string.Format("{0} - {1}", account.AccountName, account.AccountNumber);
                if (!string.IsNullOrWhiteSpace(title))
                    html.AppendFormat(LineFormat, HttpUtility.HtmlEncode(title));

                // An account without services still gets its title line.
                if (account.Services == null)
                    continue;

                foreach (var service in account.Services)
                {
                    if (service == null)
                        continue;

                    // ServiceInfo wins when set; otherwise the amount is formatted with N2 in the
                    // current culture, e.g. 1234.5 with "EGP" gives "1,234.50 EGP", and Trim drops
                    // the trailing space when Currency is empty.
                    var value = !string.IsNullOrWhiteSpace(service.ServiceInfo)
                        ? service.ServiceInfo
                        : string.Format("{0:N2} {1}", service.Amount, service.Currency).Trim();
                    // With an Arabic label the line reads "Service / ServiceAr : value", e.g.
                    // "Water / ماء : 10.00 EGP".
                    var label = string.IsNullOrWhiteSpace(service.ServiceAr)
                        ? service.Service
                        : string.Format("{0} / {1}", service.Service, service.ServiceAr);
                    // The whole line is encoded, so any markup in the host's text shows as text
                    // rather than being rendered.
                    html.AppendFormat(LineFormat, HttpUtility.HtmlEncode(string.Format("{0} : {1}", label, value)));
                }
            }
            return html.ToString();
        }
    }
}
