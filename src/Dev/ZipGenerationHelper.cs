/*
 * Builds two release zips for one version from a branch's SmallOffice/SqlReleases/DBUpgrade tree,
 * driven by the lines of that version's manifest file. GenerateZip validates the inputs, reads and
 * normalises the manifest entries, then passes the same entry list to both builders in a fixed
 * order: first the DBUpgrade zip of copied files, then the FullPatch zip holding one concatenated
 * script. Each builder stages its files in its own temporary folder, zips it, copies the zip into
 * SQLPatches and deletes the staging folder whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SQL_Check_in_and_Release_Utility.Dev
{
    public static class ZipGenerationHelper
    {
        public static void GenerateZip(string branchFolderPath, string version)
        {
            InitialValidation(branchFolderPath, version);

            string dbUpgradeDir = Path.Combine(branchFolderPath, "SmallOffice", "SqlReleases", "DBUpgrade");
            if (!Directory.Exists(dbUpgradeDir))
            {
                throw new ApplicationException($@"{dbUpgradeDir} path not found.");
            }

            string manifestFilePath = Path.Combine(dbUpgradeDir, "Manifest", $"{version}.manifest");
            if (!File.Exists(manifestFilePath))
            {
                throw new ApplicationException($"Manifest file not found for version {version} path not found. Expected path : {manifestFilePath}");
            }

            // Entries are lower-cased and trimmed, and blank lines dropped, so " Tables/A.sql "
            // becomes "tables/a.sql".
            var manifestObjectList = File.ReadAllLines(manifestFilePath).ToList();
            manifestObjectList = manifestObjectList.Select(x => x.ToLower().Trim()).Where(y => !string.IsNullOrEmpty(y)).ToList();

            // Searches every subfolder of DBUpgrade and keeps the first .manifest whose name
            // matches the version exactly, case included; this path, not manifestFilePath, is the
            // one copied into the DBUpgrade zip.
            var manifestFileCompletePath = Directory.GetFiles(dbUpgradeDir, "*.manifest", SearchOption.AllDirectories).FirstOrDefault(file => Path.GetFileNameWithoutExtension(file).Equals(version));

            // If this step throws, for example because its zip already exists, the FullPatch zip
            // is not built; a failure in the FullPatch step leaves the DBUpgrade zip already in
            // place.
            GenerateAndSaveDbUpgradeZip(branchFolderPath, version, dbUpgradeDir, manifestObjectList, manifestFileCompletePath);
            GenerateAndSaveFullPatchZip(branchFolderPath, version, dbUpgradeDir, manifestObjectList);
        }

        private static void GenerateAndSaveFullPatchZip(string branchFolderPath, string version, string dbUpgradeDir, List<string> manifestObjectList)
        {
            // The temporary folder is named by a new GUID.
            string guidFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string destPath = Path.Combine(guidFolder, version);

            try
            {
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }

                List<string> allLines = new List<string>();
                foreach (var manifestObject in manifestObjectList)
                {
                    string item = manifestObject;

                    // Leading separators are stripped because Path.Combine returns the second
                    // argument alone when it is rooted, which would drop dbUpgradeDir.
                    if (Path.IsPathRooted(item))
                    {
                        item = item.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    }

                    string srcFilePath = Path.Combine(dbUpgradeDir, item);

                    // Each script is followed by a blank line, GO and another blank line, so for
                    // entries a.sql and b.sql the output is a's lines, "", "GO", "", b's lines,
                    // "", "GO", "".
                    allLines.AddRange(File.ReadAllLines(srcFilePath));
                    allLines.Add(string.Empty);
                    allLines.Add("GO");
                    allLines.Add(string.Empty);
                }

                // The closing EXEC line records the version in the database after every script has
                // run.
                allLines.Add($"EXEC dbo.SysDbRelease_Insert @DBVersion='{version}'");
                allLines.Add("GO");

                var fullPatchFilePath = Path.Combine(destPath, $"{version}.sql");
                if (!File.Exists(fullPatchFilePath))
                {
                    File.WriteAllLines(fullPatchFilePath, allLines);
                }

                var zipFilePath = Path.Combine(guidFolder, $"{version}.zip");
                // Entries are stored relative to destPath, so the zip holds {version}.sql at its
                // root; the zip itself is written one level up so it is not inside the folder
                // being zipped.
                ZipFile.CreateFromDirectory(destPath, zipFilePath);

                var zipFilePathNew = Path.Combine(branchFolderPath, "SmallOffice", "SqlReleases", "SQLPatches", "FullPatch", $"{version}.zip");

                // The existence check runs only after the zip is built, and the throw still passes
                // through the finally block that removes the staging folder.
                if (File.Exists(zipFilePathNew))
                {
                    throw new ApplicationException($"Zip already exists at path : {zipFilePathNew}");
                }

                File.Copy(zipFilePath, zipFilePathNew);
            }
            finally
            {
                if (Directory.Exists(guidFolder))
                {
                    Directory.Delete(guidFolder, true);
                }
            }
        }

        private static void GenerateAndSaveDbUpgradeZip(string branchFolderPath, string version, string dbUpgradeDir, List<string> manifestObjectList, string manifestFilePath)
        {
            string guidFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The version folder is nested twice so that zipping guidFolder/version puts every
            // entry under a top-level folder named after the version.
            string destPath = Path.Combine(guidFolder, version, version);

            try
            {
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }

                foreach (var manifestObject in manifestObjectList)
                {
                    string item = manifestObject;

                    if (Path.IsPathRooted(item))
                    {
                        item = item.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    }

                    string srcFilePath = Path.Combine(dbUpgradeDir, item);
                    string destFilePath = Path.Combine(destPath, item);

                    // Creates any subfolders an entry names, such as tables/ for "tables/a.sql",
                    // so the copy keeps the manifest's relative layout.
                    Directory.CreateDirectory(Path.GetDirectoryName(destFilePath));

                    // File.Copy here does not overwrite, so a manifest that lists the same entry
                    // twice makes this call throw.
                    File.Copy(srcFilePath, destFilePath);
                }

                // The manifest sits beside the copied scripts at the root of the inner version
                // folder.
                File.Copy(manifestFilePath, Path.Combine(destPath, Path.GetFileName(manifestFilePath)));

                var zipFilePath = Path.Combine(guidFolder, $"{version}.zip");
                ZipFile.CreateFromDirectory(Path.Combine(guidFolder, version), zipFilePath);

                var zipFilePathNew = Path.Combine(branchFolderPath, "SmallOffice", "SqlReleases", "SQLPatches", "DBUpgrade", $"{version}.zip");

                if (File.Exists(zipFilePathNew))
                {
                    throw new ApplicationException($"Zip already exists at path : {zipFilePathNew}");
                }

                File.Copy(zipFilePath, zipFilePathNew);
            }
            finally
            {
                if (Directory.Exists(guidFolder))
                {
                    Directory.Delete(guidFolder, true);
                }
            }
        }

        private static void InitialValidation(string branchFolderPath, string version)
        {
            if (string.IsNullOrWhiteSpace(branchFolderPath) || string.IsNullOrWhiteSpace(branchFolderPath.Trim()))
            {
                throw new ApplicationException("Please provide branch folder path.");
            }

            if (string.IsNullOrWhiteSpace(version) || string.IsNullOrWhiteSpace(version.Trim()))
            {
                throw new ApplicationException("Please provide version.");
            }

            if (!Directory.Exists(branchFolderPath))
            {
                throw new ApplicationException("Branch folder path is not valid.");
            }

            string[] versionArray = version.Split('.');
            int temp = 0;

            // The version must split on dots into exactly three integer parts: "5.2.10" passes,
            // while "5.2" and "5.2.x" are rejected.
            if (versionArray.Count() != 3 || !int.TryParse(versionArray[0], out temp) || !int.TryParse(versionArray[1], out temp) || !int.TryParse(versionArray[2], out temp))
            {
                throw new ApplicationException("Version is not in correct format.");
            }
        }
    }
}
