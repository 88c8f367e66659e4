/*
 * Xunit tests push each bulk file type through the Cube's validate, search and save endpoints.
 * They then check the outcome with SQL through PosTransactionsTests.Sql. The local Post asserts
 * success, so calls that are expected to fail go through CubeServerTests.Post directly. WaitFor
 * polls a SQL value because saving happens in the background, and Rows builds the portal's row
 * format from a header array and data arrays. Banks get a code made of a two-letter prefix and six
 * random digits.
 */
using System;
using System.Linq;
using System.Threading;
using Common.Constants;
using Framework.Definitions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Bulk files through the started CubeServer, each of three rows of which one misses a field the validation checks: the
    /// validation names that row, the good rows are saved by the background job (terminals by the bulk worker) into
    /// merchants, terminals, inventory terminals, refunds, disputes, withdrawals and requests to pay; a save is stopped.
    /// </summary>
    public class BulkUploadTests
    {
        /// <summary>
        /// Shared by all tests for code suffixes; Next(100000, 999999) yields six digits.
        /// </summary>
        private static readonly Random Random = new Random();

        /// <summary>The rows as the portal sends them: per row a list of the columns' Key/Value pairs.</summary>
        private static string Rows(params string[][] lines) =>
            new JArray(lines.Skip(1).Select(line => new JArray(lines[0].Select((column, i) => new JObject { ["Key"] = column, ["Value"] = line[i] })))).ToString();

        /// <summary>
        /// On failure the assertion message is the whole response, so the server's errors show in
        /// the test output.
        /// </summary>
        private static JObject Post(string path, object request)
        {
            var response = CubeServerTests.Post(path, request);
            Assert.True((int)response["Success"] == (int)SuccessEnum.Success, response.ToString());
            return response;
        }

        private static object Sql(string sql) => PosTransactionsTests.Sql(sql);

        private static long NewBank(string code) =>
            (long)Post("/Bank/Save", new { CurrentUserId = CubeServerTests.AdminUserId(), Bank = new { Code = code, Name = "Bulk bank " + code, IsActive = true }, BankConfiguration = new { IsPos = true } })["BankId"];

        private static (long RefId, decimal Id) NewMerchant(long bankId, string name)
        {
            var userId = CubeServerTests.AdminUserId();
            var merchantId = (decimal)Post("/Merchant/GetNewMerchantId", new { CurrentUserId = userId, BankId = bankId })["MerchantId"];
            var saved = Post("/Merchant/Save", new { CurrentUserId = userId, Merchant = new { BankId = bankId, MerchantId = merchantId, MerchantName = name, CategoryCodeId = 5411 } });
            return ((long)saved["MerchantRefId"], merchantId);
        }

        /// <summary>Asks until the answer is there (a background job or the bulk worker, once a minute, processes the file).</summary>
        private static long WaitFor(string sql, Func<long, bool> done, int seconds)
        {
            // Reads once before sleeping, so a state that is already done returns at once.
            var value = Convert.ToInt64(Sql(sql));
            // Up to seconds/2 sleeps of 2 s each (60 gives 30); the last value is returned whether
            // or not it is done, and the caller's assertion decides.
            for (var waited = 0; !done(value) && waited < seconds; waited += 2)
            {
                Thread.Sleep(2000);
                value = Convert.ToInt64(Sql(sql));
            }
            return value;
        }

        [Fact]
        public void A_merchant_file_names_its_row_without_category_and_its_good_rows_become_merchants_of_the_bank()
        {
            var code = "BM" + Random.Next(100000, 999999);
            var bankId = NewBank(code);
            var userId = CubeServerTests.AdminUserId();
            // The second row ("Cafe") lacks its category; MerchantId is left blank in every row.
            Post("/Merchant/ValidateBulkMerchant", new
            {
                CurrentUserId = userId, BankId = bankId, FileName = "merchants.csv", MerchantCount = 3,
                Merchants = Rows(new[] { "MerchantName", "TahweelMobile", "CategoryCodeId", "MerchantId" },
                    new[] { "Books " + code, "01011112222", "5942", "" }, new[] { "Cafe " + code, "", "", "" }, new[] { "Bakery " + code, "", "5462", "" })
            });
            var masterId = (long)Post("/Merchant/SearchBulkMerchantMaster", new { CurrentUserId = userId, BankId = bankId, DisplayLength = 10 })["BulkMerchantMasters"][0]["Id"];
            var rows = Post("/Merchant/SearchBulkMerchantDetails", new { CurrentUserId = userId, BulkMerchantMasterId = masterId, DisplayLength = 10 })["BulkMerchantDetails"];
            // rows[1] is the second row of the file.
            Assert.Equal("Category code is required.", (string)rows[1]["ValidationMessage"]);

            Post("/Merchant/SaveBulkMerchant", new { CurrentUserId = userId, BulkMerchantMasterId = masterId });
            // Waits until the status leaves Processing, then expects SavedWithError because one
            // row was invalid.
            Assert.Equal((long)BulkMerchantMasterStatusEnum.SavedWithError,
                WaitFor("SELECT Status FROM BulkMerchantMaster WHERE Id = " + masterId, s => s != (long)BulkMerchantMasterStatusEnum.Processing, 60));
            var merchants = Post("/Merchant/Search", new { CurrentUserId = userId, BankId = bankId, DisplayLength = 10 })["Merchants"].Select(m => (string)m["MerchantName"]).ToList();
            // Only the two valid rows became merchants.
            Assert.Equal(new[] { "Bakery " + code, "Books " + code }, merchants.OrderBy(n => n));
            // The TahweelMobile column is stored as the contact phone of a merchant flagged
            // IsTahweel.
            Assert.Equal("01011112222", Sql("SELECT ContactPersonPhone FROM Merchant WHERE IsTahweel AND MerchantName = 'Books " + code + "'"));
        }

        [Fact]
        public void A_stopped_merchant_file_stays_stopped_with_its_rest_unsaved_and_a_file_not_being_saved_cannot_be_stopped()
        {
            var code = "BS" + Random.Next(100000, 999999);
            var bankId = NewBank(code);
            var userId = CubeServerTests.AdminUserId();
            var lines = new[] { new[] { "MerchantName", "TahweelMobile", "CategoryCodeId" } }
                .Concat(Enumerable.Range(1, 100).Select(i => new[] { "Shop " + i + " " + code, "", "5411" })).ToArray();
            Post("/Merchant/ValidateBulkMerchant", new { CurrentUserId = userId, BankId = bankId, FileName = "many.csv", MerchantCount = 100, Merchants = Rows(lines) });
            // The bank is new, so it has exactly one bulk master.
            var masterId = Convert.ToInt64(Sql("SELECT Id FROM BulkMerchantMaster WHERE BankId = " + bankId));

            Post("/Merchant/SaveBulkMerchant", new { CurrentUserId = userId, BulkMerchantMasterId = masterId });
            Post("/Merchant/StopSaveBulkMerchant", new { CurrentUserId = userId, BulkMerchantMasterId = masterId });
            // Gives the job time to notice the stop before the status is read.
            Thread.Sleep(5000);
            Assert.Equal((long)BulkMerchantMasterStatusEnum.ExcecutionStop, Convert.ToInt64(Sql("SELECT Status FROM BulkMerchantMaster WHERE Id = " + masterId)));
            // Fewer than 100 merchants shows the save was cut short.
            Assert.True(Convert.ToInt64(Sql("SELECT count(*) FROM Merchant WHERE BankId = " + bankId)) < 100);
            // Called directly because the local Post would assert success.
            var again = CubeServerTests.Post("/Merchant/StopSaveBulkMerchant", new { CurrentUserId = userId, BulkMerchantMasterId = masterId });
            Assert.StartsWith("This file is not enabled to stop execution", (string)again["Errors"][0]);
        }

        [Fact]
        public void The_bulk_worker_deploys_the_good_rows_of_a_terminal_file_to_their_merchant()
        {
            var code = "BT" + Random.Next(100000, 999999);
            var bankId = NewBank(code);
            var merchant = NewMerchant(bankId, "Terminals " + code);
            var userId = CubeServerTests.AdminUserId();
            var masterId = (long)Post("/Terminal/ValidateBulkTerminal", new
            {
                CurrentUserId = userId, BankId = bankId, IsFromPortal = true, FileName = "terminals.csv", TerminalCount = 3,
                Terminals = Rows(new[] { "TerminalName", "TerminalSerial", "CYDARELMerchantID", "MerchantAcquiringID", "TerminalAcquiringID", "TerminalTypeId" },
                    new[] { "Desk " + code, "", merchant.Id.ToString("0"), "", "A" + code, "101" }, new[] { "", "", merchant.Id.ToString("0"), "", "", "101" },
                    new[] { "Till " + code, "", merchant.Id.ToString("0"), "", "", "102" })
            })["BulkTerminalMasterId"];
            var rows = Post("/Terminal/SearchBulkTerminalDetails", new { CurrentUserId = userId, BulkTerminalMasterId = masterId, DisplayLength = 10 })["BulkTerminalDetails"];
            Assert.Equal("Terminal name is required.", (string)rows[1]["ValidationMessage"]);

            // Waits up to 150 s, specifically for SaveWithError, since the bulk worker only runs
            // once a minute.
            Assert.Equal((long)CTMS.Constants.BulkTerminalStatus.SaveWithError,
                WaitFor("SELECT Status FROM BulkTerminalMaster WHERE Id = " + masterId, s => s == (long)CTMS.Constants.BulkTerminalStatus.SaveWithError, 150));
            // The two named terminals are linked to the merchant and carry this master's id.
            Assert.Equal(2L, Convert.ToInt64(Sql("SELECT count(*) FROM Terminal t JOIN TerminalMerchant tm ON tm.NodeId = t.NodeId WHERE tm.MerchantRefId = "
                + merchant.RefId + " AND t.BulkTerminalMasterId = " + masterId + " AND t.Name IN ('Desk " + code + "', 'Till " + code + "')")));
        }

        [Fact]
        public void A_terminal_row_naming_a_stock_serial_deploys_that_terminal_and_an_unknown_serial_is_refused()
        {
            var code = "BK" + Random.Next(100000, 999999);
            var bankId = NewBank(code);
            var merchant = NewMerchant(bankId, "Stock " + code);
            var userId = CubeServerTests.AdminUserId();
            // Puts serial code-S (type 101) into the bank's stock before the terminal file refers
            // to it.
            Post("/Terminal/SaveBulkInventoryTerminal", new { CurrentUserId = userId, BankId = bankId, FileContent = "SerialNumber,TerminalTypeId\n" + code + "-S,101\n" });
            var masterId = (long)Post("/Terminal/ValidateBulkTerminal", new
            {
                CurrentUserId = userId, BankId = bankId, IsFromPortal = true, FileName = "stock.csv", TerminalCount = 2,
                Terminals = Rows(new[] { "TerminalName", "TerminalSerial", "CYDARELMerchantID", "TerminalTypeId" },
                    new[] { "Stock " + code, code + "-S", merchant.Id.ToString("0"), "" }, new[] { "Other " + code, "NO-SUCH-SERIAL", merchant.Id.ToString("0"), "101" })
            })["BulkTerminalMasterId"];
            var rows = Post("/Terminal/SearchBulkTerminalDetails", new { CurrentUserId = userId, BulkTerminalMasterId = masterId, DisplayLength = 10 })["BulkTerminalDetails"];
            // Only the unknown serial is flagged; the first row passes validation.
            Assert.Equal(new[] { null, "Terminal serial is not in the bank's stock." }, rows.Select(r => (string)r["ValidationMessage"]));

            WaitFor("SELECT Status FROM BulkTerminalMaster WHERE Id = " + masterId, s => s == (long)CTMS.Constants.BulkTerminalStatus.SaveWithError, 150);
            // Deploying the stock terminal links the inventory record to the new terminal's
            // NodeId.
            Assert.Equal(Convert.ToInt64(Sql("SELECT NodeId FROM Terminal WHERE Name = 'Stock " + code + "'")),
                Convert.ToInt64(Sql("SELECT TerminalNodeId FROM InventoryTerminal WHERE SerialNumber = '" + code + "-S'")));
        }

        [Fact]
        public void An_inventory_file_saves_its_good_terminals_and_names_the_row_without_type()
        {
            var code = "BI" + Random.Next(100000, 999999);
            var bankId = NewBank(code);
            var saved = CubeServerTests.Post("/Terminal/SaveBulkInventoryTerminal", new
            {
                CurrentUserId = CubeServerTests.AdminUserId(), BankId = bankId,
                FileContent = "SerialNumber,TerminalTypeId,PurchasedDate\n" + code + "-1,101,2024-05-01\n" + code + "-2,,\n" + code + "-3,102,\n"
            });
            Assert.Equal("Row 2: Required fields are missing: Terminal type", (string)saved["Errors"][0]);
            // The two good rows are saved with StatusId 1.
            Assert.Equal(2L, Convert.ToInt64(Sql("SELECT count(*) FROM InventoryTerminal WHERE StatusId = 1 AND BankId = " + bankId)));
        }

        [Fact]
        public void A_refund_file_refunds_its_transactions_through_their_host_and_names_the_row_without_reference()
        {
            var terminal = PosTransactionsTests.NewTerminal();
            PosTransactionsTests.SignIn(terminal);
            // Refunds need CanRefund on the terminal's merchant.
            Sql("UPDATE Merchant SET CanRefund = true WHERE MerchantRefId = " + terminal.Merchant.MerchantRefId);
            // Two transactions of 100 each, whose system references the refund file names.
            var first = (long)PosTransactionsTests.Transaction(terminal, "4761730000000029", "000000", 100, 1, new { PinBlock = "044336CFFFFFFFFD" })["SystemReference"];
            var second = (long)PosTransactionsTests.Transaction(terminal, "4761730000000029", "000000", 100, 2, new { PinBlock = "044336CFFFFFFFFD" })["SystemReference"];
            var userId = CubeServerTests.AdminUserId();
            Post("/Merchant/ValidateBulkRefund", new
            {
                CurrentUserId = userId, BankId = terminal.Merchant.BankId, FileName = "refunds.csv", Count = 3,
                Refund = Rows(new[] { "SystemReference", "TransactionAmount", "RefundReason" },
                    new[] { first.ToString(), "0.50", "Returned" }, new[] { "", "1.00", "Returned" }, new[] { second.ToString(), "1.00", "Cancelled" })
            });
            // The master is found through the first reference's detail row.
            var masterId = Convert.ToInt64(Sql("SELECT BulkRefundMasterId FROM BulkRefundDetails WHERE SystemReference = '" + first + "'"));
            Assert.Equal("System reference is required.", Sql("SELECT Message FROM BulkRefundDetails WHERE Status = 1 AND RowNum = 2 AND BulkRefundMasterId = " + masterId));

            Post("/Merchant/SaveBulkRefund", new { CurrentUserId = userId, BulkRefundMasterId = masterId });
            Assert.Equal((long)BulkRefundStatusEnum.Sent_With_Error,
                WaitFor("SELECT Status FROM BulkRefundMaster WHERE Id = " + masterId, s => s != (long)BulkRefundStatusEnum.Processing, 60));
            // 0.50 is stored as 50 and 1.00 as 100, so the second transaction is fully refunded.
            Assert.Equal(50L, Convert.ToInt64(Sql("SELECT TotalAmountRefunded FROM Transactions WHERE ID = " + first)));
            Assert.Equal(100L, Convert.ToInt64(Sql("SELECT TotalAmountRefunded FROM Transactions WHERE ID = " + second)));
        }

        [Fact]
        public void A_dispute_file_credits_and_debits_its_merchant_and_names_the_row_without_amount()
        {
            var code = "BD" + Random.Next(100000, 999999);
            var bankId = NewBank(code);
            var merchant = NewMerchant(bankId, "Disputes " + code);
            var userId = CubeServerTests.AdminUserId();
            var id = merchant.Id.ToString("0");
            Post("/Transaction/ValidateBulkDispute", new
            {
                CurrentUserId = userId, BankId = bankId, FileName = "disputes.csv", Count = 3,
                Dispute = Rows(new[] { "MerchantId", "Amount", "IsCredit", "Reason" },
                    new[] { id, "25.00", "true", "Chargeback won" }, new[] { id, "", "false", "Fee" }, new[] { id, "7.50", "false", "Chargeback lost" })
            });
            var masterId = (long)Post("/Transaction/SearchBulkDisputeMaster", new { CurrentUserId = userId, BankId = bankId, DisplayLength = 10 })["BulkDisputeMasters"][0]["Id"];
            var rows = Post("/Transaction/SearchBulkDisputeDetails", new { CurrentUserId = userId, BulkDisputeMasterId = masterId, DisplayLength = 10 })["BulkDisputeDetails"];
            Assert.Equal("Amount is required.", (string)rows[1]["ValidationMessage"]);

            Post("/Transaction/SaveBulkDispute", new { CurrentUserId = userId, BulkDisputeMasterId = masterId });
            Assert.Equal((long)BulkDisputeMasterStatus.SentToApprovalwithError,
                WaitFor("SELECT Status FROM BulkDisputeMaster WHERE Id = " + masterId, s => s != (long)BulkDisputeMasterStatus.Processing, 60));
            // Credits count positive and debits negative: 25.00 − 7.50 = 17.50, stored as 1750.
            Assert.Equal(1750m, Convert.ToDecimal(Sql("SELECT sum(CASE WHEN TxnTypeId = " + (int)TransactionTypeEnum.DisputeCredit + " THEN Amount ELSE -Amount END) FROM Transactions WHERE MerchantRefId = " + merchant.RefId)));
        }

        [Fact]
        public void A_bulk_withdrawal_withdraws_from_each_chosen_merchant_and_names_the_one_whose_balance_is_short()
        {
            var code = "BW" + Random.Next(100000, 999999);
            var bankId = NewBank(code);
            var rich = NewMerchant(bankId, "Rich " + code);
            var poor = NewMerchant(bankId, "Poor " + code);
            // Balances are set directly: 1000 for rich and 100 for poor.
            Sql("INSERT INTO ShadowBalance (MerchantRefId, CurrentBalance) VALUES (" + rich.RefId + ", 1000), (" + poor.RefId + ", 100)");
            var done = CubeServerTests.Post("/Transaction/BulkMerchantSVAWithdrawal", new
            {
                CurrentUserId = CubeServerTests.AdminUserId(), BankId = bankId,
                MerchantAMSBalance = new[] { new { MerchantRefID = rich.RefId, Amount = 1000, IsWithdrawal = true }, new { MerchantRefID = poor.RefId, Amount = 5000, IsWithdrawal = true } }
            });
            // The refusal starts with the short merchant's name.
            Assert.StartsWith("Poor " + code + ":", (string)done["Errors"][0]);
            // The withdrawal is recorded as a negative amount.
            Assert.Equal(-1000m, Convert.ToDecimal(Sql("SELECT sum(Amount) FROM AMSTransactions WHERE IsWithdrawal AND MerchantRefID = " + rich.RefId)));
            // The refused merchant gets no row at all.
            Assert.Equal(0L, Convert.ToInt64(Sql("SELECT count(*) FROM AMSTransactions WHERE MerchantRefID = " + poor.RefId)));
        }

        [Fact]
        public void A_request_to_pay_file_asks_its_receivers_wallets_through_the_MoMo_host_and_names_the_row_without_receiver()
        {
            var suffix = Random.Next(10000, 99999);
            // The bank is inserted by SQL, and RETURNING gives its Id as the scalar.
            var bankId = Sql("INSERT INTO Bank (Code, Name) VALUES ('R" + suffix + "', 'R2P bank " + suffix + "') RETURNING Id");
            // Two hosts on the bank, a collection one and a disbursement one, both at the
            // MOMO_PORT address (default 8800), with HostRefIds of suffix + 200000 and suffix +
            // 300000.
            Sql("INSERT INTO Host (HostRefId, HostName, BankId, CommunicationMessageFormatId, CommuncationMessageTypeId, ServerIP, ServerPort, ManualCheckStatus, APIUserId, APIUserPassword) VALUES ("
                + (suffix + 200000) + ", 'MoMo collection', " + bankId + ", " + (int)MessageFormat.MOMOPay + ", 2, '127.0.0.1', " + (Environment.GetEnvironmentVariable("MOMO_PORT") ?? "8800")
                + ", true, '0d1f6f3c-5b7e-4c2a-9a41-7d0e2b8c1a01', 'collection-key-1'), (" + (suffix + 300000) + ", 'MoMo disbursement', " + bankId + ", "
                + (int)MessageFormat.MOMPayREST + ", 2, '127.0.0.1', " + (Environment.GetEnvironmentVariable("MOMO_PORT") ?? "8800")
                + ", true, '0d1f6f3c-5b7e-4c2a-9a41-7d0e2b8c1a02', 'disbursement-key-1') RETURNING HostId"); // a MoMo bank pays its merchants' shares from the OVA
            var accountId = Sql("INSERT INTO MomoPayAccount (BankId, MomoPayMobileNumber) VALUES (" + bankId + ", '233240000101') RETURNING Id");
            // The merchant is flagged for MoMo Pay and bulk requests to pay and is tied to the
            // bank's MoMo account.
            var merchantRefId = Convert.ToInt64(Sql("INSERT INTO Merchant (MerchantId, MerchantName, BankId, IsMoMoPay, IsR2PBulk, MomoPayAccountId) VALUES (22" + suffix
                + ", 'R2P shop " + suffix + "', " + bankId + ", true, true, " + accountId + ") RETURNING MerchantRefId"));
            Sql("INSERT INTO Terminal (TerminalId, Name, BankId, Status, IsDefaultTerminal) VALUES (220" + suffix + ", 'R2P', " + bankId + ", 1, true) RETURNING NodeId");
            // Links the merchant to the default terminal as its primary one.
            Sql("INSERT INTO TerminalMerchant (MerchantRefId, NodeId, IsPrimary) SELECT " + merchantRefId + ", NodeId, true FROM Terminal WHERE TerminalId = 220" + suffix + " RETURNING Id");
            // These rows were written by SQL rather than through the Cube, so its caches are
            // reloaded before the file is validated.
            Post("/Cube/ReloadCaching", new { LoadMWServer = true });
            var userId = CubeServerTests.AdminUserId();
            Post("/Merchant/ValidateBulkR2P", new
            {
                CurrentUserId = userId, MerchantRefId = merchantRefId, FileName = "r2p.csv", R2PCount = 3,
                R2P = Rows(new[] { "ReceiverId", "TransactionAmount" }, new[] { "233240000201", "1.00" }, new[] { "", "1.00" }, new[] { "233240000202", "2.50" })
            });
            var masterId = Convert.ToInt64(Sql("SELECT Id FROM BulkR2PMaster WHERE MerchantRefId = " + merchantRefId));
            Assert.Equal("Receiver ID is required.", Sql("SELECT ValidationMessage FROM BulkR2PDetails WHERE RecordStatus = 1 AND RowNum = 2 AND BulkR2PMasterId = " + masterId));

            Post("/Merchant/SaveBulkR2P", new { CurrentUserId = userId, BulkR2PMasterId = masterId });
            // Waits until the status leaves Processing; SentWithError follows from the invalid
            // row.
            Assert.Equal((long)MerchantBulkR2PMasterStatus.SentWithError,
                WaitFor("SELECT Status FROM BulkR2PMaster WHERE Id = " + masterId, s => s != (long)MerchantBulkR2PMasterStatus.Processing, 60));
            // The stand-in takes each request and the payer's wallet pays it: the Cube's status check approves the transactions.
            Assert.Equal(2L, WaitFor("SELECT count(*) FROM Transactions t JOIN BulkR2PDetails d ON d.TransactionId = t.ID WHERE t.ResponseCode = 0 AND d.BulkR2PMasterId = " + masterId,
                n => n == 2, 90));
        }
    }
}
