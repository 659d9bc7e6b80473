using System;
using System.Windows.Forms;
using SQL_Check_in_and_Release_Utility.Dev;
using SQL_Check_in_and_Release_Utility.Support;

namespace SQL_Check_in_and_Release_Utility
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
        }

        private void btnValidatePatch_Click(object sender, EventArgs e)
        {
            RunStep("Validate Patch", () => SqlPatchValidationHelper.ValidateSqlPatch(txtBranchFolderPath.Text, txtVersion.Text));
        }

        private void btnGenerateZip_Click(object sender, EventArgs e)
        {
            RunStep("Generate Zip", () => ZipGenerationHelper.GenerateZip(txtBranchFolderPath.Text, txtVersion.Text));
        }

        private void btnDevExecutePatch_Click(object sender, EventArgs e)
        {
            RunStep("Execute Patch", () => DevPatchExecutionHelper.ExecutePatch(txtDevDbInstance.Text, txtBranchFolderPath.Text, txtVersion.Text));
        }

        private void btnSupportExecutePatch_Click(object sender, EventArgs e)
        {
            RunStep("Execute Patch", () => PatchZipExecutionHelper.ExecuteZipFullPatch(txtSupportDbInstance.Text, txtSqlPatchFilePath.Text, txtDatabaseName.Text));
        }

        /// <summary>
        /// Runs one step. A helper's message holds the text for the user before "||" and the
        /// details after it, which go into Result.
        /// </summary>
        private void RunStep(string stepName, Action step)
        {
            txtResult.Clear();
            try
            {
                step();
                MessageBox.Show($"{stepName} succeeded.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                string[] messageParts = ex.Message.Split(new string[] { "||" }, 2, StringSplitOptions.None);
                if (messageParts.Length > 1)
                {
                    txtResult.Text = messageParts[1];
                }
                MessageBox.Show(messageParts[0], Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
