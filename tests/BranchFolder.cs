/*
 * Builds a throwaway branch folder under the temp path, with the DBUpgrade and SQLPatches
 * subfolders the helpers look for, and deletes it on Dispose. Script and Manifest return the same
 * instance so calls chain, and WithGoodPatch chains them to give a ready 1.0.0 patch; tests wrap
 * each instance in using so the tree is gone afterwards.
 */
using System;
using System.IO;
using Xunit;

// The helpers keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SQL_Check_in_and_Release_Utility.Tests
{
    /// <summary>
    /// A branch folder in the layout the helpers expect, removed when disposed.
    /// </summary>
    public sealed class BranchFolder : IDisposable
    {
        /// <summary>
        /// A new GUID in N format (32 hex digits, no dashes) per instance keeps folders left over
        /// from earlier runs from clashing; nothing is created until the constructor runs.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "branch_" + Guid.NewGuid().ToString("N"));

        public string DbUpgrade => Path.Combine(Root, "SmallOffice", "SqlReleases", "DBUpgrade");

        public string Patches => Path.Combine(Root, "SmallOffice", "SqlReleases", "SQLPatches");

        public BranchFolder()
        {
            // Manifest writes straight into DBUpgrade/Manifest, and the zip tests read output from
            // the two SQLPatches subfolders, so all three are made up front.
            Directory.CreateDirectory(Path.Combine(DbUpgrade, "Manifest"));
            Directory.CreateDirectory(Path.Combine(Patches, "DBUpgrade"));
            Directory.CreateDirectory(Path.Combine(Patches, "FullPatch"));
        }

        public BranchFolder Script(string name, string text)
        {
            string path = Path.Combine(DbUpgrade, name);
            // Names may hold subfolders such as tables/customer.sql, so the parent is created
            // first; CreateDirectory does nothing if it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return this;
        }

        public BranchFolder Manifest(string version, params string[] entries)
        {
            // Each entry becomes one line of <version>.manifest; an empty string writes a blank
            // line, as WithGoodPatch does between its two entries.
            File.WriteAllLines(Path.Combine(DbUpgrade, "Manifest", version + ".manifest"), entries);
            return this;
        }

        /// <summary>Two scripts that pass the validator, listed in the manifest of 1.0.0.</summary>
        public static BranchFolder WithGoodPatch()
        {
            return new BranchFolder()
                .Script("tables/customer.sql", "create table dbo.customer (\nid int,\ncreated datetime\n)\ngo\n")
                .Script("procedures/getcustomer.sql", "create procedure dbo.getcustomer\nas\nbegin\nselect id from dbo.customer\nend\ngo\n")
                .Manifest("1.0.0", "tables/customer.sql", "", "procedures/getcustomer.sql");
        }

        public void Dispose()
        {
            // Recursive delete removes every script, manifest and zip written under the root.
            Directory.Delete(Root, true);
        }
    }
}
