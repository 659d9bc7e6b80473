/*
 * Drives the two patch runners against a live localhost database: DevPatchExecutionHelper runs a
 * branch's manifest scripts, and PatchZipExecutionHelper runs a full-patch zip on a named
 * database. Each test builds its own BranchFolder, and most run a patch twice so the second run
 * meets objects the first left behind, which shows what each runner keeps or rolls back. The dev
 * runner reports failures as an ApplicationException with a header and details split by "||",
 * while failing SQL in the zip runner surfaces as SqlException. MakeZip builds zips with layouts
 * that GenerateZip does not produce.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using SQL_Check_in_and_Release_Utility.Dev;
using SQL_Check_in_and_Release_Utility.Support;
using Xunit;

namespace SQL_Check_in_and_Release_Utility.Tests
{
    /// <summary>
    /// Runs against the SQL Server stand-in on localhost that stubs/with-sql-server.sh starts.
    /// </summary>
    public class PatchExecutionTests
    {
        [Fact]
        public void DevExecutePatch_RunsManifestOnSmallOffice_AndRollsBackAFailingScriptWhole()
        {
            using (BranchFolder branch = BranchFolder.WithGoodPatch())
            {
                // The first run creates both objects listed in manifest 1.0.0.
                DevPatchExecutionHelper.ExecutePatch("localhost", branch.Root, "1.0.0");

                var ex = Assert.Throws<ApplicationException>(() => DevPatchExecutionHelper.ExecutePatch("localhost", branch.Root, "1.0.0"));
                // Part 0 is the header and part 1 holds the per-object details.
                string[] parts = ex.Message.Split(new[] { "||" }, StringSplitOptions.None);
                Assert.StartsWith("Error while executing patch.", parts[0]);
                Assert.StartsWith("Object: tables/customer.sql" + Environment.NewLine + "Status : Failure" + Environment.NewLine
                                + "Description : There is already an object named 'customer' in the database.", parts[1]);
                // The report names only tables/customer.sql; getcustomer, listed after it in the
                // manifest, does not appear.
                Assert.DoesNotContain("getcustomer", parts[1]);

                // orders.sql creates dbo.orders, then creates it again after a lowercase,
                // space-padded go line, so its second batch fails; orders2.sql creates the same
                // table once.
                branch.Script("tables/orders.sql", "create table dbo.orders (id int)\nGO\ncreate table dbo.orders (id int)\n go \n")
                      .Script("tables/orders2.sql", "create table dbo.orders (id int)\ngo\n")
                      .Manifest("1.0.1", "tables/orders.sql")
                      .Manifest("1.0.2", "tables/orders2.sql");
                Assert.Throws<ApplicationException>(() => DevPatchExecutionHelper.ExecutePatch("localhost", branch.Root, "1.0.1"));
                // 1.0.2 succeeding shows that the first orders batch of 1.0.1 was undone along
                // with the failing one, so a script is rolled back as a whole.
                DevPatchExecutionHelper.ExecutePatch("localhost", branch.Root, "1.0.2");
            }
        }

        [Fact]
        public void SupportExecutePatch_RunsGeneratedFullPatchOnNamedDatabase()
        {
            using (BranchFolder branch = BranchFolder.WithGoodPatch())
            {
                ZipGenerationHelper.GenerateZip(branch.Root, "1.0.0");
                string fullPatch = Path.Combine(branch.Patches, "FullPatch", "1.0.0.zip");

                PatchZipExecutionHelper.ExecuteZipFullPatch("localhost", fullPatch, "ClientA");

                // The repeat fails because dbo.customer from the first run is still in ClientA;
                // the exception's Number is checked.
                var ex = Assert.Throws<SqlException>(() => PatchZipExecutionHelper.ExecuteZipFullPatch("localhost", fullPatch, "ClientA"));
                Assert.Equal(2714, ex.Number);
            }
        }

        [Fact]
        public void SupportExecutePatch_KeepsBatchesBeforeAFailingOne()
        {
            using (BranchFolder branch = new BranchFolder())
            {
                // Two batches that both create dbo.a, so the second one fails.
                string failing = MakeZip(branch.Root, "failing.zip", "1.0.0.sql", "create table dbo.a (id int)\nGO\ncreate table dbo.a (id int)\nGO\n");
                string again = MakeZip(branch.Root, "again.zip", "1.0.1.sql", "create table dbo.a (id int)\nGO\n");

                Assert.Throws<SqlException>(() => PatchZipExecutionHelper.ExecuteZipFullPatch("localhost", failing, "ClientB"));
                // again.zip still fails on dbo.a, so the first batch of failing.zip stayed
                // committed: unlike the dev runner, earlier batches are not rolled back.
                var ex = Assert.Throws<SqlException>(() => PatchZipExecutionHelper.ExecuteZipFullPatch("localhost", again, "ClientB"));
                Assert.StartsWith("There is already an object named 'a' in the database.", ex.Message);
            }
        }

        [Theory]
        [InlineData("patch/1.0.0.sql", "")]
        [InlineData("1.0.0.sql", "readme.txt")]
        [InlineData("1.0.0.txt", "")]
        public void SupportExecutePatch_RefusesZipThatIsNotOneSqlFile(string firstEntry, string secondEntry)
        {
            using (BranchFolder branch = new BranchFolder())
            {
                // An empty second entry gives a one-entry zip; the three cases are a nested path,
                // an extra file beside the script, and a name without .sql.
                string zip = secondEntry == ""
                    ? MakeZip(branch.Root, "patch.zip", firstEntry, "select 1")
                    : MakeZip(branch.Root, "patch.zip", firstEntry, "select 1", secondEntry, "text");

                var ex = Assert.Throws<ApplicationException>(() => PatchZipExecutionHelper.ExecuteZipFullPatch("localhost", zip, "ClientC"));
                Assert.Equal("Invalid file uploaded as SQL patch file", ex.Message);
            }
        }

        [Fact]
        public void ExecutePatch_ChecksInputBeforeConnecting()
        {
            using (BranchFolder branch = BranchFolder.WithGoodPatch())
            {
                // The paths here point at no real files, so each message shows a check made on the
                // arguments alone: a blank instance, a four-part version, an empty instance, and a
                // name that is not a zip.
                Assert.Equal("Please provide database instance.", Assert.Throws<ApplicationException>(() => DevPatchExecutionHelper.ExecutePatch(" ", branch.Root, "1.0.0")).Message);
                Assert.Equal("Version is not in correct format.", Assert.Throws<ApplicationException>(() => DevPatchExecutionHelper.ExecutePatch("localhost", branch.Root, "1.0.0.0")).Message);
                Assert.Equal("Please provide DB instance", Assert.Throws<ApplicationException>(() => PatchZipExecutionHelper.ExecuteZipFullPatch("", "patch.zip", "ClientC")).Message);
                Assert.Equal("Invalid patch file. File must be ZIP file.", Assert.Throws<ApplicationException>(() => PatchZipExecutionHelper.ExecuteZipFullPatch("localhost", "patch.sql", "ClientC")).Message);
            }
        }

        /// <summary>Writes a zip of the given entry names and texts, in pairs.</summary>
        private static string MakeZip(string folder, string zipName, params string[] entries)
        {
            string path = Path.Combine(folder, zipName);
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                // Entries come as name/text pairs, so the loop steps by two and expects an even
                // count.
                for (int i = 0; i < entries.Length; i += 2)
                {
                    // Disposing the writer flushes and closes the entry before the next
                    // CreateEntry, since Create mode allows only one open entry at a time.
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entries[i]).Open()))
                    {
                        writer.Write(entries[i + 1]);
                    }
                }
            }
            return path;
        }
    }
}
