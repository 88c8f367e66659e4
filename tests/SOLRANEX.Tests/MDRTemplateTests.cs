/*
 * Runs SaveBankMDRTemplate, SearchBankMDRTemplate and FetchBankMDRTemplate against a bank row that
 * each test instance creates and removes. The test saves a template with two channel rules and
 * three exceptional rows. It finds the template by name and fetches it by Id. It then saves it
 * twice more: once sending only a row flagged as deleted, and once with a changed terminal type.
 * Save and Fetch run as the same admin profile, and Fetch reads only within this instance's bank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DbPropertyLayer;
using Common.Message.BankMessages;
using Framework.Definitions;
using SOLRANEX.BankManagement;
using SearchBankMDRTemplate = SOLRANEX.BankManagement.SearchBankMDRTemplate;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// A bank's MDR template through the Cube's Bank operations, as the MDRTemplates page saves it: a rule a channel, each
    /// channel's exceptional MDRs kept with the rule of their channel.
    /// </summary>
    public class MDRTemplateTests : IDisposable
    {
        private static readonly UserProfile Admin = new UserProfile { UserId = 1, UserName = "admin" };
        private readonly long bankId;

        public MDRTemplateTests()
        {
            // xUnit builds a new instance for each test, so "MT" plus eight hex digits gives each
            // run its own bank code, and the rows below do not clash with other runs.
            var code = "MT" + Guid.NewGuid().ToString("N").Substring(0, 8);
            bankId = Convert.ToInt64(RoutesTests.Scalar($"INSERT INTO Bank (Code, Name) VALUES ('{code}', 'MDR bank {code}') RETURNING Id"));
        }

        public void Dispose()
        {
            // Deletes go from the rows that point at others up to the bank itself: exceptional
            // MDRs, then channel rules, then templates, then the bank. This way no remaining row
            // refers to one already removed.
            RoutesTests.Scalar($"DELETE FROM BankMDRExceptional WHERE MDRTemplateId IN (SELECT m.Id FROM MDRTemplate m JOIN BankMDRTemplate t ON t.Id = m.BankMDRTemplateId WHERE t.BankId = {bankId}) RETURNING Id");
            RoutesTests.Scalar($"DELETE FROM MDRTemplate WHERE BankMDRTemplateId IN (SELECT Id FROM BankMDRTemplate WHERE BankId = {bankId}) RETURNING Id");
            RoutesTests.Scalar($"DELETE FROM BankMDRTemplate WHERE BankId = {bankId} RETURNING Id");
            RoutesTests.Scalar($"DELETE FROM Bank WHERE Id = {bankId} RETURNING Id");
        }

        private static SaveBankMDRTemplateRes Save(SaveBankMDRTemplateReq request) =>
            new SaveBankMDRTemplate { CurrentUserProfile = Admin }.ExecuteOperation(request);

        private FetchBankMDRTemplateRes Fetch(long id) =>
            new FetchBankMDRTemplate { CurrentUserProfile = Admin }.ExecuteOperation(new FetchBankMDRTemplateReq { BankMDRTemplateId = id, BankId = bankId });

        [Fact]
        public void A_template_keeps_its_channels_rules_and_exceptional_MDRs_and_refuses_a_new_terminal_type()
        {
            var name = "Template " + Guid.NewGuid().ToString("N").Substring(0, 6);
            Assert.Equal(SuccessEnum.Success, Save(new SaveBankMDRTemplateReq
            {
                BankMDRTemplate = new BankMDRTemplate { BankId = bankId, TemplateName = name, TerminalTypeId = 103 },
                MDRTemplate = new List<MDRTemplate>
                {
                    new MDRTemplate { ChanelId = 1, IsAmountRule = true, IsSeasonalRule = true, RuleOrder = "3|2" },
                    new MDRTemplate { ChanelId = 2, IsBinRule = true, RuleOrder = "1" }
                },
                BankMDRExceptional = new List<BankMDRExceptionalVM>
                {
                    new BankMDRExceptionalVM { ChanelId = 1, AmountFrom = 100, AmountTo = 500, MDRValue = 1.25m },
                    new BankMDRExceptionalVM { ChanelId = 1, DateFrom = new DateTime(2026, 12, 1), DateTo = new DateTime(2026, 12, 31), MDRValue = 1.5m },
                    new BankMDRExceptionalVM { ChanelId = 2, BinFrom = 400000, BinTo = 499999, MDRValue = 2 }
                }
            }).Success);

            var template = Assert.Single(new SearchBankMDRTemplate { CurrentUserProfile = Admin }.ExecuteOperation(
                new SearchBankMDRTemplateReq { BankId = bankId, TemplateName = name, DisplayLength = 10 }).BankMDRTemplates);
            var fetched = Fetch(template.Id);
            // Rules come back one per channel with RuleOrder as saved, so channel 1 still reads
            // "3|2".
            Assert.Equal(new[] { "1:3|2", "2:1" }, fetched.MDRTemplate.Select(m => m.ChanelId + ":" + m.RuleOrder));
            // AmountFrom?.ToString("0.000") gives an empty string for rows without an amount
            // range. So only the amount row reads "1:100.000", while the seasonal and BIN rows
            // read "1:" and "2:", in the order they were saved.
            Assert.Equal(new[] { "1:100.000", "1:", "2:" }, fetched.BankMDRExceptional.Select(e => e.ChanelId + ":" + e.AmountFrom?.ToString("0.000")));
            Assert.Equal(400000, fetched.BankMDRExceptional.Single(e => e.ChanelId == 2).BinFrom);

            // The seasonal row is the only one with DateFrom set, so Single picks it.
            var seasonal = fetched.BankMDRExceptional.Single(e => e.DateFrom.HasValue);
            seasonal.IsDeleted = true;
            // Only the flagged row is sent as exceptional. The count of 2 afterwards shows that
            // this row was removed and that the two rows not sent were kept.
            Save(new SaveBankMDRTemplateReq
            {
                BankMDRTemplate = fetched.BankMDRTemplate,
                MDRTemplate = fetched.MDRTemplate,
                BankMDRExceptional = new List<BankMDRExceptionalVM> { seasonal }
            });
            Assert.Equal(2, Fetch(template.Id).BankMDRExceptional.Count);

            // The terminal type goes from 103 to 104. Saving a stored template with a different
            // terminal type is refused with exactly one error, even when the rule list is empty.
            fetched.BankMDRTemplate.TerminalTypeId = 104;
            var changed = Save(new SaveBankMDRTemplateReq { BankMDRTemplate = fetched.BankMDRTemplate, MDRTemplate = new List<MDRTemplate>() });
            Assert.Equal(new[] { "Terminal type is changed." }, changed.Errors);
        }
    }
}
