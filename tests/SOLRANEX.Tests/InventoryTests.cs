/*
 * Drives the inventory operations over HTTP against a running CubeServer. Each test creates its
 * own bank through /Bank/Save, using a random suffix. It then saves, searches and edits a terminal
 * or paper-roll record and reads back that record's history. Post serializes an anonymous object
 * to JSON, blocks on the call and parses the reply. The suffix keeps serial numbers and locations
 * unique, so searches match only this run's records.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Framework.Definitions;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>The inventory's Cube operations (Terminal/...Inventory...) through the started CubeServer and its database.</summary>
    public class InventoryTests
    {
        /// <summary>
        /// Shared by all tests; any request taking longer than two minutes fails.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromMinutes(2) };
        /// <summary>
        /// The port comes from CUBE_PORT, or is 8081 when that variable is unset.
        /// </summary>
        private static readonly string CubeServer = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("CUBE_PORT") ?? "8081");

        private static JObject Post(string path, object request)
        {
            var body = new StringContent(JObject.FromObject(request).ToString(), Encoding.UTF8, "application/json");
            // Every reply is parsed as JSON, so a reply that isn't JSON makes Parse throw and
            // fails the test.
            return JObject.Parse(Client.PostAsync(CubeServer + path, body).Result.Content.ReadAsStringAsync().Result);
        }

        private static long NewBank(string suffix)
        {
            var saved = Post("/Bank/Save", new { CurrentUserId = 1, Bank = new { Code = "I" + suffix, Name = "Inventory Bank " + suffix, IsActive = true }, BankConfiguration = new { IsPos = true } });
            Assert.Equal((int)SuccessEnum.Success, (int)saved["Success"]);
            return (long)saved["BankId"];
        }

        [Fact]
        public void An_inventory_terminal_is_added_found_and_edited_with_its_history_and_its_serial_number_stays_its_own()
        {
            // Eight upper-case hex characters, e.g. 9F3C01AB. Upper case makes the lower-cased
            // serial below differ only in case.
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            var bankId = NewBank(suffix);
            var serial = "SN-" + suffix;
            // Builds a save request in which Id 0 adds a terminal and a found Id edits it. The
            // type stays 101; only the serial and status vary.
            object Terminal(int id, string serialNumber, int statusId) =>
                new { CurrentUserId = 1, UserId = 1, InventoryTerminal = new { Id = id, SerialNumber = serialNumber, TerminalTypeId = 101, BankId = bankId, StatusId = statusId } };

            Assert.Equal((int)SuccessEnum.Success, (int)Post("/Terminal/SaveInventoryTerminal", Terminal(0, serial, 1))["Success"]);
            // The duplicate check ignores case, so the lower-cased serial is refused.
            Assert.Equal("This serial number already exists", (string)Post("/Terminal/SaveInventoryTerminal", Terminal(0, serial.ToLowerInvariant(), 1))["Errors"][0]);
            // A serial made only of a blank counts as missing.
            Assert.Equal("Required fields are missing: Serial number", (string)Post("/Terminal/SaveInventoryTerminal", Terminal(0, " ", 1))["Errors"][0]);

            // The search uses the suffix alone, so it matches within the SN- serial; count and
            // stock are both one for this new bank.
            var found = Post("/Terminal/SearchInventoryTerminal", new { CurrentUserId = 1, DisplayLength = 10, TerminalSerial = suffix, BankId = bankId });
            Assert.Equal(1, (int)found["TotalCount"]);
            Assert.Equal(1, (int)found["TotalStock"]);
            var id = (int)found["InventoryTerminals"][0]["Id"];

            // Saving the same serial under its own id is not treated as a duplicate; only the
            // status changes, from 1 to 3.
            Assert.Equal((int)SuccessEnum.Success, (int)Post("/Terminal/SaveInventoryTerminal", Terminal(id, serial, 3))["Success"]);
            // History holds the add and then the edit. The edit row names status 3 as In
            // Maintenance and notes the status change.
            var history = Post("/Terminal/SearchInventoryTerminalHistory", new { CurrentUserId = 1, DisplayLength = 10, InventoryId = id })["InventoryTerminalHistory"];
            Assert.Equal(new[] { "Add", "Edit" }, history.Select(h => (string)h["Action"]));
            Assert.Equal("In Maintenance", (string)history[1]["Status"]);
            Assert.Equal("Changed status", (string)history[1]["Notes"]);
        }

        [Fact]
        public void A_paper_roll_stock_can_not_go_below_zero_and_its_history_keeps_each_quantity_added_and_deducted()
        {
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            var bankId = NewBank(suffix);
            // Qty is the stock after the change and AddedDeductedQty the amount moved. The first
            // save passes a null TrxType, which history records as New.
            object PaperRoll(long id, int qty, int changed, string trxType) => new
            {
                CurrentUserId = 1, UserId = 1, AddedDeductedQty = changed, TrxType = trxType, HistoryReason = "test " + suffix,
                InventPaperRoll = new { Id = id, Location = "Store " + suffix, Qty = qty, BankId = bankId }
            };

            Assert.Equal((int)SuccessEnum.Success, (int)Post("/Terminal/SaveInventoryPaperRoll", PaperRoll(0, 50, 50, null))["Success"]);
            var id = (long)Post("/Terminal/SearchInventoryPaperRoll", new { CurrentUserId = 1, DisplayLength = 10, Location = suffix })["InventoryPaperRolls"][0]["Id"];
            // Deducting 15 from 50 leaves 35.
            Assert.Equal((int)SuccessEnum.Success, (int)Post("/Terminal/SaveInventoryPaperRoll", PaperRoll(id, 35, 15, "Deduct"))["Success"]);
            // Deducting 40 from 35 would give -5, so the request is refused and the fetch below
            // still reads 35.
            Assert.Equal("The quantity in stock can't be less than zero", (string)Post("/Terminal/SaveInventoryPaperRoll", PaperRoll(id, -5, 40, "Deduct"))["Errors"][0]);

            Assert.Equal(35, (int)Post("/Terminal/FetchInventoryPaperRoll", new { CurrentUserId = 1, InventoryId = id })["InventPaperRoll"]["Qty"]);
            // Each movement keeps its own quantity, New 50 and then Deduct 15; the refused
            // deduction leaves no entry.
            var history = Post("/Terminal/SearchInventoryPaperRollHistory", new { CurrentUserId = 1, DisplayLength = 10, InventoryPaperRollId = id })["InventoryPaperRollHistoryList"];
            Assert.Equal(new[] { "New 50", "Deduct 15" }, history.Select(h => (string)h["TrxType"] + " " + (int)h["Qty"]));
        }
    }
}
