/*
 * Checks a version's upgrade manifest and every script it lists without touching a database,
 * collecting all problems instead of stopping at the first. ValidateSqlPatch locates the manifest
 * the same way the patch runner does. It records errors for entries that start with a backslash,
 * duplicate entries and missing files, and runs a fresh SqlScriptValidator over each existing
 * script. Errors are gathered per manifest entry in the static dictionary through
 * AppendErrorMessage. If any were recorded, GetConsolidatedErrorMessage formats them into the text
 * after || of a thrown ApplicationException.
 */
using SQL_Check_in_and_Release_Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SQL_Check_in_and_Release_Utility.Dev
{
    public static class SqlPatchValidationHelper
    {
        /// <summary>
        /// Shared by all calls and rebuilt at the start of each ValidateSqlPatch, so errors from
        /// one validation do not carry over to the next.
        /// </summary>
        private static Dictionary<string, List<string>> objectErrorDic = new Dictionary<string, List<string>>();

        public static void ValidateSqlPatch(string branchFolderPath, string version)
        {
            objectErrorDic = new Dictionary<string, List<string>>();
            try
            {
                InitialValidation(branchFolderPath, version);

                string DBUpgradeFolderPath = Path.Combine(branchFolderPath, "SmallOffice", "SqlReleases", "DBUpgrade");
                if (!Directory.Exists(DBUpgradeFolderPath))
                {
                    throw new ApplicationException($"{DBUpgradeFolderPath} path not found.");
                }

                string manifestFilePath = Path.Combine(DBUpgradeFolderPath, "Manifest", version + ".manifest");
                if (!File.Exists(manifestFilePath))
                {
                    throw new ApplicationException($"Manifest file not found for version {version} path not found. Expected path : {manifestFilePath}");
                }

                List<string> manifestList = File.ReadAllLines(manifestFilePath)
                                                    .ToList()
                                                    .Select(x => x.ToLower().Trim())
                                                    .Where(y => !string.IsNullOrEmpty(y))
                                                    .ToList();

                // This error is keyed by the raw line, such as \a.sql, while later errors use the
                // stripped name a.sql, so one script can appear under two object names in the
                // result.
                manifestList.Where(obj => obj.StartsWith(@"\")).ToList().ForEach(x => { AppendErrorMessage(x, new List<string>() { @"Manifest object must not start with \." }); });

                // Backslashes are trimmed from both ends before the duplicate check, so \a.sql and
                // a.sql count as the same entry.
                List<string> filteredManifestList = manifestList.Select(x => x.ToLower().Trim(new char[] { '\\' })).Where(y => !string.IsNullOrEmpty(y)).ToList();

                // Each duplicated name gets one duplicate error; the loop below still checks every
                // copy, so its file errors are added once per occurrence.
                List<IGrouping<string, string>> duplicateRecord = filteredManifestList.GroupBy(x => x).Where(y => y.Count() > 1).ToList();
                if (duplicateRecord.Any())
                {
                    duplicateRecord.ForEach(x => AppendErrorMessage(x.Key, new List<string>() { "Duplicate row in manifest file. Please remove redundent entry." }));
                }

                foreach (var script in filteredManifestList)
                {
                    string currentScript = script;
                    // Entries that still count as rooted, for example ones starting with a forward
                    // slash, have their leading separators removed so Path.Combine keeps them
                    // under the DBUpgrade folder.
                    if (Path.IsPathRooted(script))
                    {
                        currentScript = currentScript.TrimStart(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
                    }
                    string scriptPath = Path.Combine(DBUpgradeFolderPath, currentScript);
                    if (!File.Exists(scriptPath))
                    {
                        AppendErrorMessage(script, new List<string>() { $"Corresponding file not found in file system. File expected at : {scriptPath}" });
                        continue;
                    }
                    // A new validator is needed for each script because a validator keeps its
                    // error list and defined-object list across calls; reusing one would repeat
                    // earlier errors and report procedures from other scripts as defined twice.
                    SqlScriptValidator validator = new SqlScriptValidator();
                    SqlValidationResult sqlValidationResult = validator.ValidateSqlPatch(scriptPath);
                    if (!sqlValidationResult.IsValid)
                    {
                        AppendErrorMessage(script, sqlValidationResult.ErrorList);
                    }
                }

                if (objectErrorDic.Keys.Any())
                {
                    string errorDetail = GetConsolidatedErrorMessage();
                    throw new ApplicationException($"Manifest file has some error, check details in result and modify accordingly||{errorDetail}");
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so callers get the original exception and its stack.
                throw;
            }
        }

        /// <summary>
        /// Each object gets a block with its errors one per line, followed by a blank line, a
        /// separator row and another blank line.
        /// </summary>
        private static string GetConsolidatedErrorMessage()
        {
            StringBuilder result = new StringBuilder();
            foreach (string objName in objectErrorDic.Keys)
            {
                List<string> errors = objectErrorDic[objName];
                result.Append($"Object : {objName}{Environment.NewLine}Error(s) : ");
                foreach (string error in errors)
                {
                    result.Append($"{error}{Environment.NewLine}");
                }
                result.Append(Environment.NewLine);
                result.Append("***********************************************************************");
                result.Append(Environment.NewLine);
                result.Append(Environment.NewLine);
            }

            return result.ToString();
        }

        /// <summary>
        /// For a new key the passed list itself is stored, not a copy, so a later AddRange for the
        /// same key extends that same list object.
        /// </summary>
        private static void AppendErrorMessage(string manifestObj, List<string> errList)
        {
            if (objectErrorDic.ContainsKey(manifestObj))
            {
                objectErrorDic[manifestObj].AddRange(errList);
            }
            else
            {
                objectErrorDic.Add(manifestObj, errList);
            }
        }

        private static void InitialValidation(string branchFolderPath, string version)
        {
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
            // Same rule as the patch runner: three dot-separated integer parts, so 4.0.12 passes
            // and 4.0 fails.
            if (splittedVersion.Count() != 3 || !int.TryParse(splittedVersion[0],out temp) || !int.TryParse(splittedVersion[1], out temp) || !int.TryParse(splittedVersion[2], out temp))
            {
                throw new ApplicationException("Version is not in correct format.");
            }
        }
    }
}
