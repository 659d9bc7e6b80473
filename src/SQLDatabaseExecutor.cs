using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace SQL_Check_in_and_Release_Utility
{
    /// <summary>
    /// Runs a script of GO-separated batches against a database, as it is written.
    /// </summary>
    public static class SQLDatabaseExecutor
    {
        /// <summary>
        /// Runs every batch in one transaction: all of the script is committed, or none of it.
        /// </summary>
        public static void ExecuteMultipleNonSelectInSingleTransaction(string script, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                SqlTransaction transaction = connection.BeginTransaction();
                try
                {
                    foreach (string batch in SplitBatches(script))
                    {
                        ExecuteBatch(batch, connection, transaction);
                    }
                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs each batch in its own transaction; on a failure that batch rolls back and the
        /// batches before it stay committed.
        /// </summary>
        public static void ExecuteMultipleNonSelectInDifferentTransaction(string script, string connectionString)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                connection.Open();
                foreach (string batch in SplitBatches(script))
                {
                    SqlTransaction transaction = connection.BeginTransaction();
                    try
                    {
                        ExecuteBatch(batch, connection, transaction);
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        private static void ExecuteBatch(string batch, SqlConnection connection, SqlTransaction transaction)
        {
            using (SqlCommand command = new SqlCommand(batch, connection, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Splits at lines that hold only GO, in any case, and drops the empty batches.
        /// </summary>
        private static List<string> SplitBatches(string script)
        {
            return Regex.Split(script, @"^[ \t]*go[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
                        .Where(batch => !string.IsNullOrWhiteSpace(batch))
                        .ToList();
        }
    }
}
