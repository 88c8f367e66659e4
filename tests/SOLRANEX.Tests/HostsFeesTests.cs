/*
 * Tests a bank's host, configuration parameter and fee operations by calling them in-process with
 * an admin profile. The constructor inserts a bank under a per-instance code and seeds its system
 * fees. The single test saves and looks up a host, saves and searches a parameter, then reads and
 * updates the seeded fees. Dispose then deletes the bank's rows from each table the test writes
 * to, and the bank row last. Each instance gets its own code and bank id, so other runs' rows
 * don't match its searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DbPropertyLayer;
using Common.Message.ConfParamaterMessages;
using Common.Message.HostMessages;
using Common.Message.TransactionMessages;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.ConfParamaterManagement;
using SOLRANEX.DBHelper;
using SOLRANEX.HostManagement;
using SearchHost = SOLRANEX.HostManagement.SearchHost;
using SOLRANEX.TransactionManagement;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// A bank's host, configuration parameters and fees through the Cube's Host, ConfParamater and Transaction operations
    /// (the Hosts, ConfParam and Fees pages).
    /// </summary>
    public class HostsFeesTests : IDisposable
    {
        /// <summary>
        /// Passed as CurrentUserProfile to every operation; only its id and name are set.
        /// </summary>
        private static readonly UserProfile Admin = new UserProfile { UserId = 1, UserName = "admin" };
        /// <summary>
        /// HF plus the first eight hex characters of a new GUID, e.g. HF3f2a9c1b; it appears in the
        /// bank and host names so lookups find this run's rows.
        /// </summary>
        private readonly string code = "HF" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly long bankId;

        public HostsFeesTests()
        {
            // Scalar runs the SQL and returns its first value, here the new bank's key from
            // RETURNING Id. The fees seeded below are exactly what FetchFees must return later.
            bankId = Convert.ToInt64(RoutesTests.Scalar($"INSERT INTO Bank (Code, Name) VALUES ('{code}', 'Hosts bank {code}') RETURNING Id"));
            // The system's fees SaveBank gives a new bank: transaction fees (Type 0) and the subscription (Type 1).
            foreach (var fee in new[] { (0, 1), (0, 2), (1, 51) })
                FeesDBHelper.SaveFees(new Fees { BankId = bankId, Type = fee.Item1, TypeValue = fee.Item2, Percentage = 0, FlatFee = 0, IsSystem = true });
        }

        public void Dispose()
        {
            // Rows keyed by BankId are removed before the Bank row itself. Each DELETE ends in
            // RETURNING so that it yields a value for Scalar.
            foreach (var table in new[] { "Fees", "ConfParameter", "BankConfiguration", "BankHost", "Host" })
                RoutesTests.Scalar($"DELETE FROM {table} WHERE BankId = {bankId} RETURNING BankId");
            RoutesTests.Scalar($"DELETE FROM Bank WHERE Id = {bankId} RETURNING Id");
        }

        [Fact]
        public void A_new_banks_host_parameters_and_fees_are_found_and_edited()
        {
            // A zero or missing id would make every lookup below target the wrong bank.
            Assert.True(bankId > 0);
            // The next free host id is taken before saving, and the check after the save shows
            // that the saved host used it.
            var hostId = new GetAvailableHostId { CurrentUserProfile = Admin }.ExecuteOperation(new GetNewHostIdReq()).HostId;
            // A host carrying only an id is refused with exactly one message, and the id stays
            // free for the real save below.
            var unnamed = new SaveHost { CurrentUserProfile = Admin }.ExecuteOperation(new SaveHostReq { Host = new Host { HostId = hostId } });
            Assert.Equal(new[] { "Please enter the host name" }, unnamed.Errors);
            // Message format 5 is the one the search below must report as Iso8583v2.
            Assert.Equal(SuccessEnum.Success, new SaveHost { CurrentUserProfile = Admin }.ExecuteOperation(new SaveHostReq
            {
                Host = new Host { HostId = hostId, HostName = "Switch " + code, BankId = bankId, CommunicationMessageFormatId = 5, ServerPort = 9000 }
            }).Success);
            // The next free id moves up by one, e.g. from 7 to 8.
            Assert.Equal(hostId + 1, new GetAvailableHostId { CurrentUserProfile = Admin }.ExecuteOperation(new GetNewHostIdReq()).HostId);

            // The unqualified SearchHost here is the operation, because of the alias among the
            // usings.
            var found = new SearchHost { CurrentUserProfile = Admin }.ExecuteOperation(new SearchHostReq { BankId = bankId, IsGetway = false, DisplayLength = 10 });
            // Hosts arrive as a JSON string and are deserialized into the common layer's row type;
            // exactly one row is expected for the new bank.
            var host = Assert.Single(JsonConvert.DeserializeObject<List<Common.DbPropertyLayer.SearchHost>>(found.Hosts));
            Assert.Equal(new object[] { hostId, "Iso8583v2", "Hosts bank " + code }, new object[] { host.HostId, host.CommunicationMessageFormatName, host.BankName });
            // FetchHost by id must return the same internal HostRefId as the search, and the
            // bank's host links must include it.
            Assert.Equal(host.HostRefId, new FetchHost { CurrentUserProfile = Admin }.ExecuteOperation(new FetchHostReq { HostId = hostId }).Host.HostRefId);
            Assert.Contains(BankHostsDBHelper.GetBankHostByBankId(bankId), h => h.HostRefId == host.HostRefId);

            Assert.Equal(SuccessEnum.Success, new SaveConfParam { CurrentUserProfile = Admin }.ExecuteOperation(new SaveConfParamReq
            {
                ConfParameter = new ConfParameter { BankId = bankId, ParamKey = "MerchantAppName", ParamValue = "HostsApp" }
            }).Success);
            // The search runs with BankId 0 and an unlimited page size. The bank's own row is then
            // picked out by BankId, so MerchantAppName rows of other banks don't interfere.
            var parameters = new SearchConfParam { CurrentUserProfile = Admin }.ExecuteOperation(
                new SearchConfParamReq { BankId = 0, ParamKey = "MerchantAppName", DisplayLength = int.MaxValue }).ConfParams;
            Assert.Equal("HostsApp", parameters.Single(p => p.BankId == bankId).ParamValue);

            // TypeId 0 returns the two transaction fees in TypeValue order 1, 2. TypeId 1 returns
            // only the subscription fee 51.
            var transactionFees = new FetchFees { CurrentUserProfile = Admin }.ExecuteOperation(new FetchFeesReq { BankId = bankId, TypeId = 0, IsSystem = true });
            Assert.Equal(new[] { 1, 2 }, transactionFees.ListFees.Select(f => f.TypeValue));
            Assert.Equal(new[] { 51 }, new FetchFees { CurrentUserProfile = Admin }.ExecuteOperation(
                new FetchFeesReq { BankId = bankId, TypeId = 1, IsSystem = true }).ListFees.Select(f => f.TypeValue));

            // The fetched fee object is changed and sent whole to UpdateFees. Fetching it again by
            // its Id must read back 2.25.
            var fee = transactionFees.ListFees.First();
            fee.FlatFee = 2.25m;
            Assert.Equal(SuccessEnum.Success, new UpdateFees { CurrentUserProfile = Admin }.ExecuteOperation(new UpdateFeesReq { Fees = fee }).Success);
            Assert.Equal(2.25m, new FetchFees { CurrentUserProfile = Admin }.ExecuteOperation(
                new FetchFeesReq { BankId = bankId, Id = fee.Id, IsSystem = true }).ListFees.Single().FlatFee);
        }
    }
}
