/*
 * Scans one SQL script line by line, in lowercase, for style and compatibility rules and returns
 * the findings as a SqlValidationResult. ValidateSqlPatch tracks several pieces of state across
 * lines: whether the last batch ended with go, whether a declare opened the batch, whether it is
 * inside a create, alter or drop body, the begin/end depth, and whether a table or temp-table
 * definition is open. From that state it requires go before top-level statements, dbo-qualified
 * names and unique procedure, function and view names. It also flags constructs the messages call
 * unsupported in sql 2005. The helper methods split a line on single spaces and look at fixed word
 * positions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SQL_Check_in_and_Release_Utility
{
  public  class SqlScriptValidator
    {
        /// <summary>
        /// Keyword lists are matched as substrings including their spaces, and FirstOrDefault keeps
        /// the first hit in list order, so alter table t drop column c counts as alter.
        /// </summary>
        private List<string> DesigningOperationList { get; set; }
        private List<string> ManipulationOperationList { get; set; }
        private List<string> OtherOperationList { get; set; }
        /// <summary>
        /// Holds the names of procedures, functions and views seen so far; like ErrorList, it is
        /// instance state that is never cleared, so each script needs its own instance.
        /// </summary>
        private List<string> DefinedObjectList { get; set; }

        private List<string> StructureList { get; set; }

        private List<string> ErrorList { get; set; }

        public SqlScriptValidator()
        {
            DesigningOperationList = new List<string>() { "create ", "alter ", "drop " };
                ManipulationOperationList = new List<string>() { "insert ", "update ", "delete ", "execute ", "exec ", "from ", "declare " };

            OtherOperationList = new List<string>() { "foreign key ", " table " };
            DefinedObjectList = new List<string>();
            ErrorList = new List<string>();
            // Each entry is compared against the exact second word of a line, so create procedure
            // matches but create proc does not.
            StructureList = new List<string>() { "procedure", "function", "view" };
        }

        public SqlValidationResult ValidateSqlPatch(string sqlFilePath)
        {
            try
            {
                using (var sr = new StreamReader(sqlFilePath))
                {
                string currentLine = sr.ReadLine();
                // Every line is lowercased as it is read, which is why all keywords below are
                // written in lowercase.
                currentLine = currentLine?.ToLower();

                    int linenumber = 1;

                    int beginCount = 0;
                    string previouslinevalue = null;
                    bool goIsCalled = false;
                    bool isDeclareCalled = false;

                    bool isDesignLoopingStarted = false;

                    bool isTempTableStarted = false;

                    bool isTableStarted = false;

                    while (currentLine != null)
                    {
                        // TrimEnd leaves leading spaces, so a line counts as a comment only when
                        // -- starts at the first column. Empty lines take the else branch and
                        // leave goIsCalled unchanged, so a blank line between go and create still
                        // counts as following a go.
                        if (!string.IsNullOrEmpty(currentLine) && !currentLine.TrimEnd().StartsWith("--"))
                        {
                            var designingOperation =
                                DesigningOperationList.FirstOrDefault(x => currentLine.Contains(x));
                            var manipulationOperation =
                                ManipulationOperationList.FirstOrDefault(x => currentLine.Contains(x));
                            var otherOperation =
                                OtherOperationList.FirstOrDefault(x => currentLine.Contains(x));
                            if (!string.IsNullOrEmpty(designingOperation))
                            {
                                isDeclareCalled = false;
                                // Lines such as drop constraint skip all design checks but still
                                // clear goIsCalled below.
                                if (designingOperation != "drop " || !currentLine.Contains("constraint"))
                                {
                                    if (designingOperation == "create ")
                                    {
                                        // For create table #t ( only the temp flag is set; for
                                        // create table dbo.t ( only the plain table flag is set,
                                        // since the two are exclusive.
                                        isTempTableStarted = CheckTempTableStarted(currentLine);
                                        isTableStarted = !isTempTableStarted && CheckTableStarted(currentLine);
                                    }

                                    // Inside an open body only procedure, function or view lines
                                    // are checked, so a statement such as drop table #t within a
                                    // procedure needs no go or dbo.
                                    if (CheckLineHaveStructure(currentLine) || !isDesignLoopingStarted)
                                    {

                                        //check whether content defined twice the design time or not
                                        CheckContentDefinedTwice(currentLine, linenumber);

                                        // previouslinevalue is set on every pass, so by the time
                                        // linenumber is above 1 it holds the prior line.
                                        if ((linenumber > 1 && !goIsCalled && previouslinevalue.Trim() != "go"))
                                        {
                                            ErrorList.Add($@"Line Number: { linenumber} Go not defined upon content { currentLine}");
                                        }

                                        Checkdbo(currentLine, linenumber);
                                    }

                                    isDesignLoopingStarted = true;
                                }

                                goIsCalled = false;
                            }

                            // Outside a body, a statement needs go before it unless a declare
                            // already opened this batch or it sits inside a begin block.
                            if (!string.IsNullOrEmpty(manipulationOperation) && !isDesignLoopingStarted)
                            {
                                if ((linenumber > 1 && !goIsCalled && previouslinevalue.Trim() != "go") &&
                                    !isDeclareCalled &&
                                    beginCount == 0)
                                {
                                    ErrorList.Add($@"Line Number: { linenumber} Go not defined upon content { currentLine}");
                                }

                                Checkdbo(currentLine, linenumber);
                                goIsCalled = false;
                            }

                            if (!string.IsNullOrEmpty(manipulationOperation))
                            {
                                if (manipulationOperation == "declare ")
                                {
                                    // Re-evaluates the temp-table flag with the same word test
                                    // used for create lines.
                                    isTempTableStarted = CheckTempTableStarted(currentLine);
                            }
                            }

                            if (!string.IsNullOrEmpty(otherOperation) && !isDesignLoopingStarted)
                            {
                                Checkdbo(currentLine, linenumber);
                        }


                            if (currentLine.Contains("pivot"))
                            {
                                ErrorList.Add($"Line Number: {linenumber} Pivot not allowed in sql 2005 which is defined at line {currentLine}");
                            }

                            // A declare with = but no set is flagged: declare @x int = 5 gives an
                            // error, while declare @x int does not.
                            if ((currentLine.Contains("declare ") && (!currentLine.Contains("set ") && currentLine.Contains("="))))
                            {
                                ErrorList.Add($"Line Number: {linenumber} Can not assign default value at line {currentLine}");
                            }


                            if (manipulationOperation == "declare " && !isDesignLoopingStarted)
                            {
                                isDeclareCalled = true;
                            }

                            // Any line containing begin raises the depth, including begin tran or
                            // begin try, while only a line that is exactly end lowers it.
                            if (currentLine.Contains("begin"))
                            {
                                beginCount = beginCount + 1;
                            }

                            if (currentLine.Contains("sysdatetime()"))
                            {
                                ErrorList.Add($"Line Number: {linenumber} SYSDatetime() not allowed in sql 2005 at line :{currentLine}");
                            }

                            if (currentLine.Contains("convert(date,"))
                            {
                                ErrorList.Add($"Line Number: {linenumber} Date conversation not allowed in sql 2005 at line :{currentLine}");
                            }

                            if (currentLine.Contains("convert(time,"))
                            {
                                ErrorList.Add($"Line Number: {linenumber} time conversation not allowed in sql 2005 at line :{currentLine}");
                            }

                            // Lines from the opening create up to the closing line are treated as
                            // column definitions of the temp table.
                            if (isTempTableStarted)
                            {
                            if (currentLine.Contains("varchar") && !currentLine.Contains("collate database_default"))
                            {
                                ErrorList.Add($"Line Number: {linenumber} Tamp table have varchar value but no 'collate DATABASE_DEFAULT' defined at line{currentLine}");
                            }

                            if (currentLine.Contains("date") || currentLine.Contains("time"))
                            {
                                CheckDateOrTime(currentLine, linenumber);
                            }

                            // A line with ) and no ( ends the definition, so a lone ) closes it
                            // while name varchar(10) does not.
                            if (!currentLine.Contains("(") && currentLine.Contains(")"))
                            {
                                isTempTableStarted = false;
                            }
                        }

                            if (isTableStarted)
                            {
                            if (currentLine.Contains("date") || currentLine.Contains("time"))
                            {
                                CheckDateOrTime(currentLine, linenumber);
                            }

                            if (!currentLine.Contains("(") && currentLine.Contains(")"))
                            {
                                isTableStarted = false;
                            }
                        }

                            if (currentLine.Trim() == "end")
                            {
                            beginCount = beginCount - 1;
                            // Returning to depth zero ends the body, so later statements again
                            // need go and dbo.
                            if (beginCount == 0)
                            {
                                isDesignLoopingStarted = false;
                            }
                        }



                        // A go line is first checked like any other line, then it resets the batch
                        // state for the lines that follow.
                        if (currentLine.Trim() == "go")
                        {
                            goIsCalled = true;
                            isDeclareCalled = false;
                            isDesignLoopingStarted = false;
                            
                        }
                        previouslinevalue = currentLine;
                        currentLine = sr.ReadLine();
                        currentLine = currentLine?.ToLower();
                            linenumber = linenumber + 1;
                        }
                        else
                    {
                        previouslinevalue = currentLine;
                        currentLine = sr.ReadLine();
                        currentLine = currentLine?.ToLower();
                            linenumber = linenumber + 1;
                        }
                    }
                   

                // On failure the instance's own ErrorList is returned, not a copy.
                if (ErrorList.Count > 0)
                {
                    return new SqlValidationResult { IsValid = false, ErrorList = ErrorList };
                }
                else
                {
                    return new SqlValidationResult { IsValid = true, ErrorList = new List<string>() };
                    }
                }

                    
                }
                catch (Exception ex)
                {
                    // Any exception, such as a missing or unreadable file, becomes an invalid
                    // result carrying only its message instead of propagating.
                    return new SqlValidationResult() { IsValid = false, ErrorList = new List<string>() { ex.Message } };
                }
                


            }

        /// <summary>
        /// Takes the third word as the object name and strips dbo prefixes and brackets, so create
        /// procedure [dbo].[getx] and alter procedure dbo.getx both register getx; the second one
        /// is reported as defined twice.
        /// </summary>
        private void CheckContentDefinedTwice(string line, int lineNumber)
        {
            if (CheckLineHaveStructure(line))
            {
                line = line.TrimStart();
                line = line.TrimEnd();
                var words = line.Split(' ');
                string content = words[2];
                content = content.Replace("[dbo].", "");
                content = content.Replace("dbo.", "");
                content = content.Replace("[", "");
                content = content.Replace("]", "");
                var existingObject = DefinedObjectList.FirstOrDefault(item => item == content);
                    if (string.IsNullOrEmpty(existingObject))
                {
                    DefinedObjectList.Add(content);
                }
                else
                {
                    ErrorList.Add($"Line Number: {lineNumber} Procedure/Function exist twice in same patch at line:{line}");
                }
            }
        }

        private void CheckDateOrTime(string line, int linenum)
        {
            line = line.TrimStart();
            line = line.TrimEnd();
            var datetimewords = line.Split(' ');
            // Only the second word is checked, so dob date, and dob time are flagged while dob
            // datetime is not.
            bool isdatefound = datetimewords.Count() > 1 ? datetimewords[1] == "date," || datetimewords[1] == "date" : false;
            if (isdatefound)
            {
                ErrorList.Add($"Line Number: {linenum} Date is not allowed in sql 2005 please change it to datetime datatype at line{line}");
            }
            bool isTimefound = datetimewords.Count() > 1 ? datetimewords[1] == "time," || datetimewords[1] == "time" : false;
            if (isTimefound)
            {
                ErrorList.Add($"Line Number: {linenum} time is not allowed in sql 2005 please change it to datetime datatype at line{line}");
            }

        }

        /// <summary>
        /// Declare lines, reads from temp tables, and inserts into table variables or temp tables
        /// are exempt; spaces are removed first, so from #t and from#t both match.
        /// </summary>
        private void Checkdbo(string line, int lineNumber)
        {
                if (!line.Contains("declare"))
                {
                var modifiedline = line.Replace(" ", "");
                if (!modifiedline.Contains("from#"))
                {
                    if (!modifiedline.Contains("insertinto@") && !modifiedline.Contains("insertinto#"))
            {
                        if (!line.Contains("dbo.") && !line.Contains("[dbo]."))
                        {
                            ErrorList.Add($"Line Number: {lineNumber} No dbo Statment writen in line {line}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The split is on single spaces, so two spaces between words leave an empty second word
        /// and the line is not seen as a structure.
        /// </summary>
        private bool CheckLineHaveStructure(string line)
        {
            line = line.TrimStart();
            line = line.TrimEnd();
            var words = line.Split(' ');
            if (words.Count() < 2)
            {
                return false;
            }
            var name = StructureList.FirstOrDefault(item => item == words[1]);
            return !string.IsNullOrEmpty(name);
        }
        private bool CheckTableStarted(string line)
        {
            line = line.TrimStart();
            line = line.TrimEnd();
            var words = line.Split(' ');
            if (words.Count() >= 2 && words[1] == "table")
            {
                return true;
            }
            return false;
        }
        private bool CheckTempTableStarted(string line)
        {
            line = line.TrimStart();
            line = line.TrimEnd();
            var words = line.Split(' ');
            // Requires a third word starting with #, as in create table #work (.
            if (words.Count() > 2 && words[1] == "table" && words[2].StartsWith("#"))
            {
                return true;
            }
            return false;
        }
    }

}
