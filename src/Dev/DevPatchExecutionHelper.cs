/*
 * Runs a versioned database upgrade against the SmallOffice database on a given SQL Server
 * instance. ExecutePatch first checks its inputs through InitialValidation. It then finds the
 * version's manifest under the branch's SmallOffice\SqlReleases\DBUpgrade folder and runs each
 * listed script in manifest order. A report entry is built for each script, and the first failure
 * stops the run and is thrown as an ApplicationException whose text after || holds the report.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Linq;

namespace SQL_Check_in_and_Release_Utility.Dev
{
    public static class DevPatchExecutionHelper
    {

        public static void ExecutePatch(string dbInstance, string branchFolderPath, string version)
        {
            InitialValidation(dbInstance, branchFolderPath, version);

            // Windows authentication is used and the database name is fixed; the 120 is the
            // connect timeout in seconds, not a command timeout.
            string connectionString = "Data Source = " + dbInstance + "; Database = SmallOffice; Integrated Security = True; Connect Timeout = 120";
            string DBUpgradeFolderPath = Path.Combine(branchFolderPath, "SmallOffice", "SqlReleases", "DBUpgrade");
            if (!Directory.Exists(DBUpgradeFolderPath))
            {
                throw new ApplicationException($"{DBUpgradeFolderPath} path not found.");
            }

            // The version string is used as the file name exactly as given, so version 1.2.3 looks
            // for Manifest\1.2.3.manifest inside the DBUpgrade folder.
            string manifestFilePath = Path.Combine(DBUpgradeFolderPath, "Manifest", version + ".manifest");
            if (!File.Exists(manifestFilePath))
            {
                throw new ApplicationException($"Manifest file not found for version {version} path not found. Expected path : {manifestFilePath}");
            }

            // Lines are lowercased and trimmed and blank ones are dropped, so the run order is the
            // manifest's line order with the gaps removed.
            List<string> manifestList = File.ReadAllLines(manifestFilePath)
                                                .ToList()
                                                .Select(x => x.ToLower().Trim())
                                                .Where(y => !string.IsNullOrEmpty(y))
                                                .ToList();

            StringBuilder resultDetail = new StringBuilder();
            bool isSuccessfull = true;
            foreach (var script in manifestList)
            {
                try
                {
                    // Leading slashes or backslashes are stripped because Path.Combine would treat
                    // a rooted entry such as \tables\a.sql as absolute and ignore the DBUpgrade
                    // folder; once stripped, it resolves to DBUpgrade\tables\a.sql.
                    SQLDatabaseExecutor.ExecuteMultipleNonSelectInSingleTransaction(File.ReadAllText(Path.Combine(DBUpgradeFolderPath, script.TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))), connectionString);
                    resultDetail.Append($"Object: {script}{Environment.NewLine}Status : Success");
                    resultDetail.Append(Environment.NewLine);
                    resultDetail.Append("***********************************************************************");
                    resultDetail.Append(Environment.NewLine);
                }
                catch (Exception ex)
                {


                    // A failing script ends the loop, so scripts listed after it never run; the
                    // report keeps the successes before it plus this failure and its message.
                    resultDetail.Append($"Object: {script}{Environment.NewLine}Status : Failure{Environment.NewLine}Description : {ex.Message}");
                    resultDetail.Append(Environment.NewLine);
                    resultDetail.Append("***********************************************************************");
                    resultDetail.Append(Environment.NewLine);
                    isSuccessfull = false;
                    break;
                }
            }
            if (!isSuccessfull)
            {
                // Nothing is thrown on success; the collected report only surfaces when a script
                // has failed.
                throw new ApplicationException($"Error while executing patch. Please check details in result,  resolve the error, restore BlankDB and execute patch again.||{resultDetail.ToString()}");
            }
        }

        private static void InitialValidation(string dbInstance, string branchFolderPath, string version)
        {
            // The checks run in order and stop at the first one that fails, so the empty-value
            // messages take precedence over the folder and version-format checks.
            if ((string.IsNullOrWhiteSpace(dbInstance) || string.IsNullOrWhiteSpace(dbInstance.Trim())))
            {
                throw new ApplicationException("Please provide database instance.");
            }
            if ((string.IsNullOrWhiteSpace(branchFolderPath) || string.IsNullOrWhiteSpace(branchFolderPath.Trim())))
            {
                throw new ApplicationException("Please provide branch folder path.");
            }
            if ((string.IsNullOrWhiteSpace(version) || string.IsNullOrWhiteSpace(version.Trim())))
            {
                throw new ApplicationException("Please provide version.");
            }

            if (!Directory.Exists(branchFolderPath))
            {
                throw new ApplicationException("Branch folder path is not valid.");
            }

            var splittedVersion = version.Split('.');
            int temp = 0;
            // Exactly three dot-separated parts that each parse as int are required: 1.2.3 passes,
            // while 1.2 or 1.2.a throws.
            if (splittedVersion.Count() != 3 || !int.TryParse(splittedVersion[0], out temp) || !int.TryParse(splittedVersion[1], out temp) || !int.TryParse(splittedVersion[2], out temp))
            {
                throw new ApplicationException("Version is not in correct format.");
            }
        }
    }
}
