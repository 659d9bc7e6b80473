/*
 * Checks that GenerateZip turns a branch's 1.0.0 manifest into two zips under SQLPatches:
 * DBUpgrade/1.0.0.zip with the manifest and scripts under a 1.0.0 folder, and FullPatch/1.0.0.zip
 * holding a single 1.0.0.sql. A second call for the same version throws, and a version with a
 * non-digit part is refused.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SQL_Check_in_and_Release_Utility.Dev;
using Xunit;

namespace SQL_Check_in_and_Release_Utility.Tests
{
    public class ZipGenerationTests
    {
        [Fact]
        public void GenerateZip_WritesUpgradeAndFullPatchZips_AndNeverOverwrites()
        {
            using (BranchFolder branch = BranchFolder.WithGoodPatch())
            {
                ZipGenerationHelper.GenerateZip(branch.Root, "1.0.0");

                using (ZipArchive upgrade = ZipFile.OpenRead(Path.Combine(branch.Patches, "DBUpgrade", "1.0.0.zip")))
                {
                    // Directory entries have an empty Name and are dropped, and backslashes are
                    // normalised so the check holds whichever separator the zip uses.
                    string[] files = upgrade.Entries.Where(e => e.Name != "").Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n).ToArray();
                    Assert.Equal(new[] { "1.0.0/1.0.0.manifest", "1.0.0/procedures/getcustomer.sql", "1.0.0/tables/customer.sql" }, files);
                }
                using (ZipArchive fullPatch = ZipFile.OpenRead(Path.Combine(branch.Patches, "FullPatch", "1.0.0.zip")))
                {
                    ZipArchiveEntry entry = Assert.Single(fullPatch.Entries);
                    Assert.Equal("1.0.0.sql", entry.FullName);
                    // Line endings are normalised to \n before comparing.
                    string sql = new StreamReader(entry.Open()).ReadToEnd().Replace("\r\n", "\n");
                    // Scripts are joined in manifest order, skipping the blank manifest row, each
                    // followed by a blank line, GO and a blank line; a release-insert call for the
                    // version then ends the file.
                    Assert.Equal("create table dbo.customer (\nid int,\ncreated datetime\n)\ngo\n\nGO\n\n"
                               + "create procedure dbo.getcustomer\nas\nbegin\nselect id from dbo.customer\nend\ngo\n\nGO\n\n"
                               + "EXEC dbo.SysDbRelease_Insert @DBVersion='1.0.0'\nGO\n", sql);
                }

                // The zips from the first call block a rerun.
                var ex = Assert.Throws<ApplicationException>(() => ZipGenerationHelper.GenerateZip(branch.Root, "1.0.0"));
                Assert.StartsWith("Zip already exists at path : ", ex.Message);
            }
        }

        [Fact]
        public void GenerateZip_RejectsBadVersion()
        {
            using (BranchFolder branch = BranchFolder.WithGoodPatch())
            {
                var ex = Assert.Throws<ApplicationException>(() => ZipGenerationHelper.GenerateZip(branch.Root, "1.x.0"));

                Assert.Equal("Version is not in correct format.", ex.Message);
            }
        }
    }
}
