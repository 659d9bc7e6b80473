using System.Collections.Generic;

namespace SQL_Check_in_and_Release_Utility
{
    /// <summary>
    /// What SqlScriptValidator reports for one script: valid, or the list of rule violations.
    /// </summary>
    public class SqlValidationResult
    {
        public bool IsValid { get; set; }

        public List<string> ErrorList { get; set; }
    }
}
