/*
 * Covers the branch-level manifest check and the single-file SqlScriptValidator. ValidateSqlPatch
 * takes a branch root and version, reads that version's manifest, checks each listed file, and
 * throws an ApplicationException whose message is a header, "||", then one block per bad object,
 * leaving good objects out. The theories cover the input checks and each script rule, asserting
 * that the rule is reported once, on the expected line.
 */
using System;
using System.IO;
using System.Linq;
using SQL_Check_in_and_Release_Utility.Dev;
using Xunit;

namespace SQL_Check_in_and_Release_Utility.Tests
{
    public class SqlPatchValidationTests
    {
        [Fact]
        public void ValidatePatch_PassesGoodManifest_AndReportsEachBadObjectAfterSeparator()
        {
            using (BranchFolder branch = BranchFolder.WithGoodPatch())
            {
                SqlPatchValidationHelper.ValidateSqlPatch(branch.Root, "1.0.0");
                // A validated script is closed again, so it can be edited right after.
                File.AppendAllText(Path.Combine(branch.DbUpgrade, "procedures/getcustomer.sql"), "\n");

                branch.Script("data/customer.sql", "insert into customer values (1)\n")
                      .Manifest("1.0.1", "tables/customer.sql", "data/customer.sql");
                var ex = Assert.Throws<ApplicationException>(() => SqlPatchValidationHelper.ValidateSqlPatch(branch.Root, "1.0.1"));

                string[] parts = ex.Message.Split(new[] { "||" }, StringSplitOptions.None);
                Assert.Equal("Manifest file has some error, check details in result and modify accordingly", parts[0]);
                Assert.Contains("Object : data/customer.sql", parts[1]);
                Assert.Contains("Line Number: 1 No dbo Statment", parts[1]);
                // Valid objects are left out of the report.
                Assert.DoesNotContain("tables/customer.sql", parts[1]);
            }
        }

        [Fact]
        public void ValidatePatch_ReportsMissingFileDuplicateRowAndLeadingBackslash()
        {
            using (BranchFolder branch = BranchFolder.WithGoodPatch())
            {
                // The rows are the valid script, the same path with a leading backslash, and a
                // file that does not exist; the duplicate can only come from the second row
                // matched to the first without its backslash.
                branch.Manifest("1.0.1", "tables/customer.sql", @"\tables/customer.sql", "missing.sql");
                var ex = Assert.Throws<ApplicationException>(() => SqlPatchValidationHelper.ValidateSqlPatch(branch.Root, "1.0.1"));

                Assert.Contains("Object : missing.sql" + Environment.NewLine + "Error(s) : Corresponding file not found in file system", ex.Message);
                Assert.Contains("Object : tables/customer.sql" + Environment.NewLine + "Error(s) : Duplicate row in manifest file.", ex.Message);
                Assert.Contains(@"Manifest object must not start with \.", ex.Message);
            }
        }

        [Theory]
        [InlineData("", "1.0.0", "Please provide branch folder path.")]
        [InlineData("{branch}/none", "1.0.0", "Branch folder path is not valid.")]
        [InlineData("{branch}", "1.0", "Version is not in correct format.")]
        [InlineData("{branch}", "1.0.9", "Manifest file not found for version 1.0.9")]
        public void ValidatePatch_RejectsBadInput(string branchPath, string version, string expectedMessage)
        {
            using (BranchFolder branch = BranchFolder.WithGoodPatch())
            {
                // {branch} becomes the temp root, so only the first two cases vary the path; the
                // branch has no manifest for 1.0.9.
                var ex = Assert.Throws<ApplicationException>(() => SqlPatchValidationHelper.ValidateSqlPatch(branchPath.Replace("{branch}", branch.Root), version));

                Assert.StartsWith(expectedMessage, ex.Message);
            }
        }

        /// <summary>
        /// Each script breaks one rule at the stated line: a second statement without go, no dbo.,
        /// date in a temp table, time, varchar in a temp table, the same procedure again in
        /// bracketed form, and a declare with a default.
        /// </summary>
        [Theory]
        [InlineData("insert into dbo.a values (1)\ninsert into dbo.a values (2)\n", "Line Number: 2 Go not defined")]
        [InlineData("update customer set id = 1\n", "Line Number: 1 No dbo Statment")]
        [InlineData("create table #t (\n  d date\n)\n", "Line Number: 2 Date is not allowed")]
        [InlineData("create table dbo.t (\n  d time\n)\n", "Line Number: 2 time is not allowed")]
        [InlineData("create table #t (\n  name varchar(10)\n)\n", "Line Number: 2 Tamp table have varchar value")]
        [InlineData("create procedure dbo.p\nas\nselect 1\ngo\ncreate procedure [dbo].[p]\nas\nselect 1\ngo\n", "Line Number: 5 Procedure/Function exist twice")]
        [InlineData("declare @x int = 1\n", "Line Number: 1 Can not assign default value")]
        public void Validator_ReportsEachBrokenRuleOnce(string script, string expectedError)
        {
            // The validator works on a single file path, so no branch folder is needed.
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, script);

                SqlValidationResult result = new SqlScriptValidator().ValidateSqlPatch(path);

                Assert.False(result.IsValid);
                // A count of exactly 1 shows the rule is reported once, not once per matching
                // line.
                Assert.Equal(1, result.ErrorList.Count(error => error.StartsWith(expectedError)));
            }
            finally
            {
                // The temp file is removed even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}
