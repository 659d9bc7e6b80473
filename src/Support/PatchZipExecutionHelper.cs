/*
 * Runs a SQL patch delivered as a zip archive against a named database. ExecuteZipFullPatch checks
 * its inputs and extracts the archive into a fresh folder under the temp path. It requires exactly
 * one .sql file at the top level with no subfolders, and hands that file's whole text to
 * SQLDatabaseExecutor.ExecuteMultipleNonSelectInDifferentTransaction. The extraction folder is
 * deleted in the finally block whether the run succeeds or fails.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SQL_Check_in_and_Release_Utility.Support
{
    public static class PatchZipExecutionHelper
    {
        public static void ExecuteZipFullPatch(string dbInstance,  string patchFilePath, string databaseName)
        {
            // A new GUID names the folder, so runs started in the same second do not share it.
            string extractPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
          

            try
            {
                // Validation runs inside the try so that the finally block still runs; the folder
                // does not exist yet at that point, which is why the finally block checks Exists
                // first.
                InitialValidation(dbInstance, patchFilePath, databaseName);
                // The database comes from the caller, unlike the fixed name in the branch patch
                // runner; the same Windows authentication and 120-second connect timeout apply.
                string connectionString = "Data Source = " + dbInstance + "; Database = " + databaseName + "; Integrated Security = True; Connect Timeout = 120";
                //Create temp directory
                if (!Directory.Exists(extractPath))
                {
                    Directory.CreateDirectory(extractPath);
                }

                //Extract zip in temp folder
                ZipFile.ExtractToDirectory(patchFilePath, extractPath);

                DirectoryInfo dirInfo = new DirectoryInfo(extractPath);
                // A subfolder, a file count other than one, or a file without the .sql extension
                // all give the same message.
                if (dirInfo.GetDirectories().Any())
                {
                    throw new ApplicationException("Invalid file uploaded as SQL patch file");
                }

                FileInfo[] fileInfo = dirInfo.GetFiles();
                if (fileInfo.Count() != 1)
                {
                    throw new ApplicationException("Invalid file uploaded as SQL patch file");
                }

                // The extension test is case-insensitive, so PATCH.SQL is accepted.
                if (!Path.GetExtension(fileInfo[0].Name).ToLower().Equals(".sql"))
                {
                    throw new ApplicationException("Invalid file uploaded as SQL patch file");
                }

                string script = File.ReadAllText(fileInfo[0].FullName);

                SQLDatabaseExecutor.ExecuteMultipleNonSelectInDifferentTransaction(script, connectionString);               
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (Directory.Exists(extractPath))
                {
                    // Deletes recursively, removing the extracted script along with the folder.
                    Directory.Delete(extractPath, true);
                }
            }
        }

        private static void InitialValidation(string dbInstance, string patchFilePath, string databaseName)
        {
            if ((string.IsNullOrWhiteSpace(dbInstance) || string.IsNullOrWhiteSpace(dbInstance.Trim())))
            {
                throw new ApplicationException("Please provide DB instance");
            }

            if ((string.IsNullOrWhiteSpace(databaseName) || string.IsNullOrWhiteSpace(databaseName.Trim())))
            {
                throw new ApplicationException("Please provide Database Name");
            }

            if ((string.IsNullOrWhiteSpace(patchFilePath) || string.IsNullOrWhiteSpace(patchFilePath.Trim())))
            {
                throw new ApplicationException("Please provide SQL patch file path");
            }

            // Only the extension is checked here; a file that is not a real archive shows up when
            // extraction throws.
            if (!Path.GetExtension(patchFilePath).ToLower().Equals(".zip"))
            {
                throw new ApplicationException("Invalid patch file. File must be ZIP file.");
            }
        }
    }
}
