/*
 * Checks end to end, against a running Portal and Cube, that the code tags of a new merchant's two
 * terminals carry the right IDs and export as PDFs. The test creates a bank and a merchant
 * directly in the database and deploys the terminals through Cube. Signed in as a bank merchants
 * administrator, it then reads each terminal's QR image from the Portal, decodes it with an
 * external barcode reader, and downloads the zipped PDFs. Finally, a user bound to one terminal's
 * node may export only that terminal's tag.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Common.DbPropertyLayer;
using Newtonsoft.Json.Linq;
using SOLRANEX.DBHelper;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>The started Portal's code tags of a merchant's terminals: their QR images and PDFs.</summary>
    public class CodeTagTests
    {
        [Fact]
        public void The_code_tags_of_two_terminals_decode_to_their_terminals_and_come_as_PDFs()
        {
            // A random six-digit suffix keeps codes and IDs apart from earlier runs. With suffix
            // 123456 the merchant ID is 8300123456 and the terminals are 83123456 and 84123456.
            var suffix = SurveyTests.Random.Next(100000, 999999);
            var bankId = BankDBHelper.SaveBank(new Bank { Code = "CT" + suffix, Name = "Code tags " + suffix, IsActive = true });
            var merchant = new Merchant { MerchantId = 8300000000 + suffix, MerchantName = "Tags " + suffix, BankId = bankId, IsTerminalsActive = true, CreationDate = System.DateTime.Now };
            MerchantDBHelper.SaveMerchant(merchant);
            // The terminals are listed in ascending order because the zip check below compares
            // this order with the sorted entry names.
            var terminals = new[] { 83000000m + suffix, 84000000m + suffix };
            foreach (var terminalId in terminals)
            {
                SurveyTests.Cube("/Terminal/DeployTerminal", new
                {
                    CurrentUserId = 1, PrimaryMerchantRefId = merchant.MerchantRefId, FullName = "Cashier", Phone = "0100" + suffix,
                    Terminal = new { TerminalId = terminalId, TerminalTypeId = 101, IsTahweel = true, WalletAccountId = (long)terminalId * 10 }
                });
            }

            var browser = SurveyTests.SignIn(SurveyTests.NewUser("BankMerchantsAdministrator", bankId), "Test#Pass1");
            var list = browser.GetStringAsync(PortalTests.Portal + "/CodeTagManagement/CodeTag").Result;
            foreach (var terminalId in terminals)
            {
                // The link is taken from the list page's HTML, where ampersands appear as &amp;
                // and must be decoded before the request is sent.
                var link = Regex.Match(list, "href=\"(/CodeTagManagement/CodeTag/CodeTag\\?[^\"]*terminalID=" + terminalId + "[^\"]*)\"").Groups[1].Value.Replace("&amp;", "&");
                var page = browser.GetStringAsync(PortalTests.Portal + link).Result;
                var image = Path.GetTempFileName();
                // The QR code arrives as a base64 PNG data URI inside the page and is written to a
                // temp file for the reader.
                File.WriteAllBytes(image, System.Convert.FromBase64String(Regex.Match(page, "id=\"qr\" src=\"data:image/png;base64,([^\"]+)\"").Groups[1].Value));
                // The -q --raw options make the reader print only the decoded text.
                var zbarimg = Process.Start(new ProcessStartInfo("zbarimg", "-q --raw " + image) { RedirectStandardOutput = true, UseShellExecute = false });
                var payload = zbarimg.StandardOutput.ReadToEnd().Trim();
                // Because the suffix is below 1,000,000, the merchant ID always has 10 digits and
                // the terminal ID 8, which match the 10 and 08 that end each prefix.
                Assert.Contains("0110" + merchant.MerchantId + "0208" + terminalId, payload);
            }

            // GetAllCodeTag answers with JSON whose Data field is the Portal path of the generated
            // zip.
            var file = (string)JObject.Parse(browser.GetStringAsync(PortalTests.Portal + "/CodeTagManagement/CodeTag/GetAllCodeTag?isUnThemedEnabled=true&merchRefId=" + merchant.MerchantRefId).Result)["Data"];
            using (var archive = new ZipArchive(browser.GetStreamAsync(PortalTests.Portal + file).Result))
            {
                Assert.Equal(terminals.Select(t => merchant.MerchantId + "_" + t + ".pdf"), archive.Entries.Select(e => e.FullName).OrderBy(n => n));
                // Only the first entry is opened, and only its first line is checked for the PDF
                // header.
                using (var pdf = new StreamReader(archive.Entries[0].Open()))
                    Assert.StartsWith("%PDF", pdf.ReadLine());
            }

            // the user of one terminal (its node) exports its code tag, and not another terminal's
            var nodes = terminals.Select(t => TerminalDBHelper.GetTerminalByTerminalId(t).NodeId).ToArray();
            SurveyTests.Cube("/User/Register", new
            {
                CurrentUserId = 1, UserName = "node" + suffix, FullName = "Terminal user", Password = "Node#Pass1", UserRole = "AggregatorAccountAdmin",
                BankId = bankId, MerchantRefId = merchant.MerchantRefId, TerminalNodeId = nodes[0]
            });
            var nodeUser = SurveyTests.SignIn("node" + suffix, "Node#Pass1");
            file = (string)JObject.Parse(nodeUser.GetStringAsync(PortalTests.Portal + "/CodeTagManagement/CodeTag/GetAllCodeTag?isUnThemedEnabled=true&currentNodeId=" + nodes[0]).Result)["Data"];
            using (var archive = new ZipArchive(nodeUser.GetStreamAsync(PortalTests.Portal + file).Result))
                Assert.Equal(new[] { merchant.MerchantId + "_" + terminals[0] + ".pdf" }, archive.Entries.Select(e => e.FullName));
            // Asking for the other node's tags must fail with a non-success status rather than
            // return an empty zip.
            Assert.False(nodeUser.GetAsync(PortalTests.Portal + "/CodeTagManagement/CodeTag/GetAllCodeTag?isUnThemedEnabled=true&currentNodeId=" + nodes[1]).Result.IsSuccessStatusCode);
        }
    }
}
