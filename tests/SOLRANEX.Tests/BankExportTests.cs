/*
 * A single xunit test calls SearchBank's GetExportFile directly on a hand-built response, with no
 * server involved. It splits the result into lines to check the CSV header, quoting and escaping.
 */
using System;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Message.BankMessages;
using Xunit;
using SearchBankOperation = SOLRANEX.BankManagement.SearchBank;

namespace SOLRANEX.Tests
{
    public class BankExportTests
    {
        [Fact]
        public void SearchBank_export_writes_one_csv_line_a_bank_with_its_cells_escaped()
        {
            // A fixed time, rendered through the same interpolation in the expected line, so the
            // check holds under any culture.
            var inserted = new DateTime(2024, 3, 1, 10, 30, 0);
            var response = new SearchBankRes
            {
                Banks = new List<SearchBank>
                {
                    new SearchBank { Code = "NBK", Name = "National Bank, Accra", IsActive = true, InsertionDate = inserted },
                    new SearchBank { Code = "=HYPERLINK(\"x\")", Name = "Say \"Hi\" Bank", IsActive = false }
                }
            };

            var lines = new SearchBankOperation().GetExportFile(new SearchBankReq { IsForExport = true }, response)
                .ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            // A comma forces quotes, inner quotes are doubled, a leading "=" gets an apostrophe,
            // missing dates stay empty, and the text ends with a newline, which gives the final
            // "".
            Assert.Equal(new[]
            {
                "Bank Short Name,Bank Name,Active,Create Date,Update Date",
                $"NBK,\"National Bank, Accra\",True,{inserted},",
                "\"'=HYPERLINK(\"\"x\"\")\",\"Say \"\"Hi\"\" Bank\",False,,",
                ""
            }, lines);
        }
    }
}
