/*
 * Imports claim, rider, policy and customer CSV files into named collections and then builds
 * combined collections from them. KeepDataToCache checks the option and routes each FileObject by
 * its FileType string to one of sixteen private loaders. Every loader runs the same steps: move
 * the file from the inbox to the in-progress folder, drop and reload ("full") or update ("diff")
 * its own T_ collection, write an Upload log entry with the row count, then move the file to the
 * archive folder. CsvHelper parse errors send the file to the error folder instead. KeepCommand
 * moves a command file out of the trigger folder, and the Create methods pass T_ source names to
 * BsonDocumentRepo to build V_ targets; static twins of these need no instance.
 */
using System;
using QUALAREL_CONF;
using QUALAREL_DL.Repository;
using QUALAREL_DL.Models;
using QUALAREL_DL;

namespace JALVALIN.Controller
{
    /// <summary>
    /// Holds only a process id string, and Dispose does no work, so a using block around an
    /// instance releases nothing.
    /// </summary>
    public class DataManager : IDisposable
    {
        /// <summary>
        /// Set once by the constructor and passed as the last argument of every Upload log entry
        /// this instance writes, so all entries from one run carry the same id; the Activity log
        /// calls do not take it.
        /// </summary>
        private string ProcessID { get; set; }
        /// <summary>
        /// processID is stored as given; a null or empty value is not checked and simply flows into
        /// the Upload log entries.
        /// </summary>
        public DataManager(string processID)
        {
            this.ProcessID = processID;

            string mongoServer = ConfigReader.Get("CONF:MongoServer");
            string mongoDb = ConfigReader.Get("CONF:MongoDb");
        }

        #region "KeepDataToCache"
        /// <summary>
        /// Entry point for one data file. It returns true when the file was taken out of the inbox
        /// and processed, and false when the type or option is unknown, the move to in-progress
        /// failed, or CSV parsing threw.
        /// </summary>
        public bool KeepDataToCache(FileObject obj)
        {
            // The begin entry is written for every call, even for an unknown FileType or option
            // that returns false without touching any file.
            LogManager.Upload.Instance.Log(obj.FileType, "begin importing : " + obj.FileName, "", "", this.ProcessID);

            // Only the options "full" and "diff" load, matched case-sensitively; any other is
            // rejected like an unknown FileType, and the file stays in the inbox.
            if (obj.FileOption != "full" && obj.FileOption != "diff")
            {
                // Returning here leaves the file in the inbox and writes no failure entry, so the
                // only trace of the rejected file is the begin entry above.
                return false;
            }

            // FileType is matched case-sensitively against sixteen names, each mapped to exactly
            // one loader and collection; for example "policy_mv" with option "diff" goes to
            // KeepPolicyMVToCache, which updates T_Policy_MV. A new type needs both a case here
            // and a loader with its own table name.
            switch (obj.FileType)
            {
                // The two claim types go to separate collections, T_Claim_Life and
                // T_Claim_NonLife.
                case "claim_li":
                    return KeepLifeClaimToCache(obj);
                case "claim_nonli":
                    return KeepNonLifeClaimToCache(obj);

                // Rider types ah, ci, mi and pa each fill their own T_Rider_ collection; no li
                // rider type is routed here.
                case "rider_ah":
                    return KeepRiderAHToCache(obj);
                case "rider_ci":
                    return KeepRiderCIToCache(obj);
                case "rider_mi":
                    return KeepRiderMIToCache(obj);
                case "rider_pa":
                    return KeepRiderPAToCache(obj);

                // policy_li fills T_Policy_LI, the source name that CreateLiPolicyClaimRider
                // passes to its repository.
                case "policy_li":
                    return KeepPolicyLIToCache(obj);
                // policy_ah through policy_ta fill the eight T_Policy_ collections whose names
                // CreateNonLiPolicyClaim passes to its repository.
                case "policy_ah":
                    return KeepPolicyAHToCache(obj);
                case "policy_ci":
                    return KeepPolicyCIToCache(obj);
                case "policy_fi":
                    return KeepPolicyFIToCache(obj);
                case "policy_mc":
                    return KeepPolicyMCToCache(obj);
                case "policy_mi":
                    return KeepPolicyMIToCache(obj);

                case "policy_mv":
                    return KeepPolicyMVToCache(obj);
                case "policy_pa":
                    return KeepPolicyPAToCache(obj);
                case "policy_ta":
                    return KeepPolicyTAToCache(obj);
                // customer fills T_Customer, the source name that CreateCustomerPolicy passes to
                // its repository.
                case "customer":
                    return KeepCustomerToCache(obj);

                // An unknown type returns false after the begin entry, with the file left in the
                // inbox, just as an unknown option does.
                default:
                    return false;
            }
        }

        #region "NonLine"
        /// <summary>
        /// Loads a claim_li file into T_Claim_Life. It returns true once the inbox move has
        /// succeeded and no CSV exception was thrown. The result does not depend on the final
        /// archive move, which only decides whether the Activity "Done" entry is written. The
        /// fifteen other loaders below repeat these steps with their own repository type and table
        /// name.
        /// </summary>
        private bool KeepLifeClaimToCache(FileObject obj)
        {
            // Only CsvHelper exceptions are caught; any other exception from the moves, the
            // repository or the loggers reaches the caller of KeepDataToCache, and the file stays
            // in whichever folder it had reached.
            try
            {
                // The starting zero is replaced by whichever repository call runs, since both
                // assign it through their out parameter.
                int line = 0;

                // The same name is given to the repository and written into the success log, so
                // the log shows which collection received the rows.
                string tableName = "T_Claim_Life";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    LifeClaimRepo repo = new LifeClaimRepo(tableName);
                    // KeepDataToCache lets only "full" and "diff" reach this switch.
                    switch (obj.FileOption)
                    {
                        // full: the collection is cleared and loaded from the whole file.
                        case "full":
                            // DropCollection is called before the file is read, so a CSV exception
                            // during the load is caught after the drop has already been requested.
                            repo.DropCollection();
                            // The true argument is passed only on this full path; the diff path
                            // calls a separate update method instead.
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        // diff: the collection is not dropped; the file goes to the update method
                        // with replaceOneDoc set to false.
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    // line holds the row count returned through the out parameter, logged as text.
                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    // Runs only after the load and the success entry; if this move fails, the
                    // method still returns true, the Done entry is skipped, and the file stays in
                    // the in-progress folder.
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    // Reached when the inbox move fails: the file has not been read, no repository
                    // was created, and the failure goes to the Activity log rather than the Upload
                    // log.
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                // Parsing happens after the first move, so the file is taken from the in-progress
                // folder to the error folder; the result of this move is ignored and false is
                // returned either way.
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                // The text from Utility.GetCsvExceptionInfo goes to the Upload log with an empty
                // count, because no row count came back from the failed load.
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Same steps as KeepLifeClaimToCache for claim_nonli files, loading the T_Claim_NonLife
        /// collection through NonLifeClaimRepo.
        /// </summary>
        private bool KeepNonLifeClaimToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // The repository below receives the literal "T_Claim_NonLife" rather than this
                // variable, so the two must be changed together for the log to name the collection
                // actually written.
                string tableName = "T_Claim_NonLife";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    NonLifeClaimRepo repo = new NonLifeClaimRepo("T_Claim_NonLife");
                    // Only "full" and "diff" reach this switch; full drops and reloads, diff
                    // updates the existing collection.
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    // The count argument is the out value as text; a returned count of 3 is logged
                    // as "3".
                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                // A CSV failure moves the file from the in-progress folder to the error folder and
                // returns false.
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads rider_ah files into T_Rider_AH through AHRiderRepo, with the same move, load, log
        /// and archive order as the other loaders.
        /// </summary>
        private bool KeepRiderAHToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // This name is repeated as a literal in the AHRiderRepo constructor below; keep
                // both equal.
                string tableName = "T_Rider_AH";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    AHRiderRepo repo = new AHRiderRepo("T_Rider_AH");
                    switch (obj.FileOption)
                    {
                        case "full":
                            // DropCollection runs before the file is read, as in every full load.
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    // A failed archive move still leaves the result true, with no Done entry.
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                // On a CSV error the file goes to the error folder and the Upload log records the
                // failure with an empty count.
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads rider_ci files into T_Rider_CI through CIRiderRepo; a false return means either
        /// the inbox move failed or the CSV could not be parsed.
        /// </summary>
        private bool KeepRiderCIToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Kept equal to the literal passed to CIRiderRepo below, since only this variable
                // reaches the log.
                string tableName = "T_Rider_CI";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    CIRiderRepo repo = new CIRiderRepo("T_Rider_CI");
                    switch (obj.FileOption)
                    {
                        case "full":
                            // Full load: drop first, then read the in-progress file with the true
                            // flag.
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                // The file is expected in the in-progress folder at this point, since parsing only
                // starts after the first move.
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads rider_mi files into T_Rider_MI through MIRiderRepo, following the shared loader
        /// steps.
        /// </summary>
        private bool KeepRiderMIToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Must match the literal given to MIRiderRepo for the success log to name the
                // right collection.
                string tableName = "T_Rider_MI";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    MIRiderRepo repo = new MIRiderRepo("T_Rider_MI");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            // diff keeps existing rows and passes replaceOneDoc as false to the
                            // update method.
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                // Any CsvHelperException ends here with the file in the error folder and a false
                // result; other exception types are not caught.
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads rider_pa files into T_Rider_PA through PARiderRepo, following the shared loader
        /// steps.
        /// </summary>
        private bool KeepRiderPAToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal passed to PARiderRepo below; change both together.
                string tableName = "T_Rider_PA";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    PARiderRepo repo = new PARiderRepo("T_Rider_PA");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    // Archive move runs last; its failure does not change the true result.
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads policy_li files into T_Policy_LI through LifePolicyRepo; CreateLiPolicyClaimRider
        /// names this same collection as its source.
        /// </summary>
        private bool KeepPolicyLIToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal given to LifePolicyRepo and the source name used by both LI
                // Create methods.
                string tableName = "T_Policy_LI";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    LifePolicyRepo repo = new LifePolicyRepo("T_Policy_LI");
                    switch (obj.FileOption)
                    {
                        case "full":
                            // Full load drops the collection before reading, so the collection
                            // then holds only what the repository loads from this file.
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        #endregion

        #region "NonLine"
        /// <summary>
        /// Loads policy_ah files into T_Policy_AH through AHPolicyRepo; CreateNonLiPolicyClaim
        /// reads this name as its first source.
        /// </summary>
        private bool KeepPolicyAHToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal given to AHPolicyRepo and the first source name in both
                // NonLi Create methods.
                string tableName = "T_Policy_AH";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    AHPolicyRepo repo = new AHPolicyRepo("T_Policy_AH");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    // The in-progress to archive move decides only whether the Done entry is
                    // written.
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads policy_ci files into T_Policy_CI through CIPolicyRepo, one of the eight sources of
        /// CreateNonLiPolicyClaim.
        /// </summary>
        private bool KeepPolicyCIToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal passed to CIPolicyRepo and the source name used for
                // V_Policy_CI_Claim.
                string tableName = "T_Policy_CI";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    CIPolicyRepo repo = new CIPolicyRepo("T_Policy_CI");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads policy_fi files into T_Policy_FI through FIPolicyRepo, one of the eight sources of
        /// CreateNonLiPolicyClaim.
        /// </summary>
        private bool KeepPolicyFIToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal passed to FIPolicyRepo and the source name used for
                // V_Policy_FI_Claim.
                string tableName = "T_Policy_FI";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    FIPolicyRepo repo = new FIPolicyRepo("T_Policy_FI");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads policy_mc files into T_Policy_MC through MCPolicyRepo, one of the eight sources of
        /// CreateNonLiPolicyClaim.
        /// </summary>
        private bool KeepPolicyMCToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal passed to MCPolicyRepo and the source name used for
                // V_Policy_MC_Claim.
                string tableName = "T_Policy_MC";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    MCPolicyRepo repo = new MCPolicyRepo("T_Policy_MC");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads policy_mi files into T_Policy_MI through MIPolicyRepo, one of the eight sources of
        /// CreateNonLiPolicyClaim.
        /// </summary>
        private bool KeepPolicyMIToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal passed to MIPolicyRepo and the source name used for
                // V_Policy_MI_Claim.
                string tableName = "T_Policy_MI";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    MIPolicyRepo repo = new MIPolicyRepo("T_Policy_MI");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }

        /// <summary>
        /// Loads policy_mv files into T_Policy_MV through MVPolicyRepo; for example a "diff" file
        /// is moved to in-progress, updated into T_Policy_MV, logged with its count, and archived.
        /// </summary>
        private bool KeepPolicyMVToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal passed to MVPolicyRepo and the source name used for
                // V_Policy_MV_Claim.
                string tableName = "T_Policy_MV";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    MVPolicyRepo repo = new MVPolicyRepo("T_Policy_MV");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads policy_pa files into T_Policy_PA through PAPolicyRepo, one of the eight sources of
        /// CreateNonLiPolicyClaim.
        /// </summary>
        private bool KeepPolicyPAToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal passed to PAPolicyRepo and the source name used for
                // V_Policy_PA_Claim.
                string tableName = "T_Policy_PA";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    PAPolicyRepo repo = new PAPolicyRepo("T_Policy_PA");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Loads policy_ta files into T_Policy_TA through TAPolicyRepo, the last of the eight
        /// sources of CreateNonLiPolicyClaim.
        /// </summary>
        private bool KeepPolicyTAToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal passed to TAPolicyRepo and the source name used for
                // V_Policy_TA_Claim.
                string tableName = "T_Policy_TA";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    TAPolicyRepo repo = new TAPolicyRepo("T_Policy_TA");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");

                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Loads customer files into T_Customer through CustomerRepo; CreateCustomerPolicy names
        /// this same collection as its source.
        /// </summary>
        private bool KeepCustomerToCache(FileObject obj)
        {
            try
            {
                int line = 0;

                // Matches the literal given to CustomerRepo and the source name in both customer
                // Create methods.
                string tableName = "T_Customer";
                //MoveFile Inbox To InProgress Folder
                if (FileManager.MoveFileTo(obj, EnumMoveType.Inbox, EnumMoveType.InProgress))
                {
                    //Create Collection
                    CustomerRepo repo = new CustomerRepo("T_Customer");
                    switch (obj.FileOption)
                    {
                        case "full":
                            repo.DropCollection();
                            repo.CreateDataFromFile(obj.FileInProgressPath, true, out line); //Create TrancateData
                            break;
                        case "diff":
                            repo.CreateDataFromFileToUpdate(obj.FileInProgressPath, replaceOneDoc: false, out line); //Create Orupdate
                            break;
                    }

                    LogManager.Upload.Instance.Log(obj.FileType, "Upload File Type : " + obj.FileOption + Environment.NewLine + "Table Name : " + tableName, "Success", line.ToString(), ProcessID);
                    if (FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Achieve))
                    {
                        LogManager.Activity.Instance.Log("SYS003", "Upload " + obj.FileType + " is Done.", "Success", "Y");
                    }
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS003", "Cannot Move File Type :  " + obj.FileType + " To InProgress Folder. ", "Fail", "Y");
                    return false;
                }

                return true;
            }
            catch (CsvHelper.CsvHelperException ex)
            {
                // Same error handling as every loader: the file goes to the error folder and false
                // is returned.
                FileManager.MoveFileTo(obj, EnumMoveType.InProgress, EnumMoveType.Error);
                LogManager.Upload.Instance.Log(obj.FileType, "Upload Fail Exception => " + Utility.GetCsvExceptionInfo(ex), "Fail",
                    "", this.ProcessID);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Moves the command file named fileCmdName from the trigger folder to the completed
        /// folder. It returns true whenever no exception is thrown, even when the move reports
        /// false, in which case nothing is logged. Unlike the data loaders, it catches every
        /// exception type.
        /// </summary>
        public bool KeepCommand(string fileCmdName)
        {
            // The three folders are read from configuration on each call and joined to the file
            // name by plain string concatenation, so each setting must already end with a path
            // separator for the result to point inside that folder.
            string TriggerFolder = ConfigReader.Get("CONF:TriggerFolder");
            string CompletedFolder = ConfigReader.Get("CONF:CompletedFolder");
            string ErrorFolder = ConfigReader.Get("CONF:ErrorFolder");

            try
            {
                if (FileManager.MoveFileTo(TriggerFolder + fileCmdName, CompletedFolder + fileCmdName))
                {
                    LogManager.Upload.Instance.Log("Command", "File upload finished", "Success", "", this.ProcessID);
                }

                return true;
            }
            catch (Exception ex)
            {
                // On any exception the file is moved from the trigger folder to the error folder;
                // the result of this move is ignored, and an exception thrown by this move leaves
                // the method.
                FileManager.MoveFileTo(TriggerFolder + fileCmdName, ErrorFolder + fileCmdName);
                // Only ex.Message is logged, with an empty count.
                LogManager.Upload.Instance.Log("Command", "Upload Command Fail Exception : " + ex.Message, "Fail", "", this.ProcessID);
                return false;
            }
        }

        /// <summary>
        /// Passes source T_Customer and target V_Customer_Policy to the repository, then writes an
        /// Activity success entry. It always returns true; an exception from the repository is not
        /// caught, so it reaches the caller and the log entry is skipped.
        /// </summary>
        public bool CreateCustomerPolicy()
        {
            // A new repository is created on each call and, unlike the loaders' repositories,
            // receives no table name in its constructor.
            BsonDocumentRepo repo = new BsonDocumentRepo();
            repo.CreateCustomerPolicy("T_Customer", "V_Customer_Policy");
            LogManager.Activity.Instance.Log("SYS003", "Join Customer View", "Success", "Y");
            return true;
        }

        /// <summary>
        /// Passes source T_Policy_LI and target V_Policy_LI_rider to CreateLiPolicyRider; which
        /// other collections are combined is decided inside that repository method. Returns true
        /// unless an exception escapes.
        /// </summary>
        public bool CreateLiPolicyClaimRider()
        {
            BsonDocumentRepo repo = new BsonDocumentRepo();
            repo.CreateLiPolicyRider("T_Policy_LI", "V_Policy_LI_rider");
            LogManager.Activity.Instance.Log("SYS003", "Join Policy Rider View", "Success", "Y");
            return true;
        }
        /// <summary>
        /// Builds one V_Policy_&lt;type&gt;_Claim target for each of the eight non-life policy
        /// tables, in the order AH, CI, FI, MC, MI, MV, PA, TA. The calls share one repository and
        /// have no try block, so an exception in one call skips the remaining calls and the success
        /// entry.
        /// </summary>
        public bool CreateNonLiPolicyClaim()
        {
            BsonDocumentRepo repo = new BsonDocumentRepo();
            // Each source T_Policy_X pairs with target V_Policy_X_Claim; a new policy type needs a
            // line here and in CreatestaticNonLiPolicyClaim.
            repo.CreateNonLiPolicyClaim("T_Policy_AH", "V_Policy_AH_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_CI", "V_Policy_CI_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_FI", "V_Policy_FI_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_MC", "V_Policy_MC_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_MI", "V_Policy_MI_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_MV", "V_Policy_MV_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_PA", "V_Policy_PA_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_TA", "V_Policy_TA_Claim");
            LogManager.Activity.Instance.Log("SYS003", "Join NonLife Policy View", "Success", "Y");
            return true;
        }

        /// <summary>
        /// Static form of KeepCommand that takes the process id as a parameter, so it runs without
        /// a DataManager instance; the folders, move order, logging and error handling are the
        /// same.
        /// </summary>
        public static bool KeepStaticCommand(string fileCmdName, string ProcessID)
        {
            string TriggerFolder = ConfigReader.Get("CONF:TriggerFolder");
            string CompletedFolder = ConfigReader.Get("CONF:CompletedFolder");
            string ErrorFolder = ConfigReader.Get("CONF:ErrorFolder");

            try
            {
                // A false move result still returns true, with no log entry.
                if (FileManager.MoveFileTo(TriggerFolder + fileCmdName, CompletedFolder + fileCmdName))
                {
                    LogManager.Upload.Instance.Log("Command", "File upload finished", "Success", "", ProcessID);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Same fallback as KeepCommand: the move to the error folder is attempted and its
                // result ignored.
                FileManager.MoveFileTo(TriggerFolder + fileCmdName, ErrorFolder + fileCmdName);
                LogManager.Upload.Instance.Log("Command", "Upload Command Fail Exception : " + ex.Message, "Fail", "", ProcessID);
                return false;
            }
        }
        /// <summary>
        /// Static counterpart of CreateCustomerPolicy with the same names and log text; a change to
        /// either name must be made in both methods.
        /// </summary>
        public static bool CreatestaticCustomerPolicy()
        {
            BsonDocumentRepo repo = new BsonDocumentRepo();
            repo.CreateCustomerPolicy("T_Customer", "V_Customer_Policy");
            LogManager.Activity.Instance.Log("SYS003", "Join Customer View", "Success", "Y");
            return true;
        }

        /// <summary>
        /// Static counterpart of CreateLiPolicyClaimRider; both pass T_Policy_LI and
        /// V_Policy_LI_rider and must be changed together.
        /// </summary>
        public static bool CreatestaticLiPolicyClaimRider()
        {
            BsonDocumentRepo repo = new BsonDocumentRepo();
            repo.CreateLiPolicyRider("T_Policy_LI", "V_Policy_LI_rider");
            LogManager.Activity.Instance.Log("SYS003", "Join Policy Rider View", "Success", "Y");
            return true;
        }
        /// <summary>
        /// Static counterpart of CreateNonLiPolicyClaim with the same eight source and target pairs
        /// in the same order; an exception stops the remaining calls here as well.
        /// </summary>
        public static bool CreatestaticNonLiPolicyClaim()
        {
            BsonDocumentRepo repo = new BsonDocumentRepo();
            repo.CreateNonLiPolicyClaim("T_Policy_AH", "V_Policy_AH_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_CI", "V_Policy_CI_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_FI", "V_Policy_FI_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_MC", "V_Policy_MC_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_MI", "V_Policy_MI_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_MV", "V_Policy_MV_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_PA", "V_Policy_PA_Claim");
            repo.CreateNonLiPolicyClaim("T_Policy_TA", "V_Policy_TA_Claim");
            LogManager.Activity.Instance.Log("SYS003", "Join NonLife Policy View", "Success", "Y");
            return true;
        }

        /// <summary>
        /// The body is empty because the class holds only the process id string, and each method
        /// creates its repositories as locals.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
