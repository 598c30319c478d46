/*
 * Checks the trigger folder before an import starts. ValidateCheckFileCommit finds a command file
 * whose parsed command begins with "fin" and returns its name and the date part of its command.
 * ValidateFileMatchCommand then uses that date to select the folder's matching CSV files and
 * confirms that the names listed inside the command file are present. Both methods log their
 * outcome as activity records and turn any exception into a logged false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUALAREL_CONF;
using System.IO;
using JALVALIN.Controller;
using JALVALIN.Handler;
using QUALAREL_DL.Models;
using QUALAREL_DL.Common;

namespace JALVALIN.Controller
{
    public class ValidationManager
    {
        public static bool ValidateCheckFileCommit(out string dateCommand,out string fullName,out string guid)
        {

            // Out parameters must be assigned on every path, so they start empty and stay empty
            // whenever false is returned.
            fullName = "";
            dateCommand = "";
            guid = "";
            try
            {
                //Check File Start
                var files = Directory.GetFiles(ConfigReader.Get("CONF:TriggerFolder"));
                if (files.Count() > 0)
                {

                    // Files are checked in the order Directory.GetFiles returns them; the first
                    // "fin" command wins and any later ones are ignored.
                    foreach (var item in files)
                    {
                        var fileName = Path.GetFileName(item);
                        var arrCommand =  FileManager.GetFileCommand(fileName);
                        if (arrCommand.Count() > 0 && arrCommand[0] == "fin")
                        {
                            fullName = fileName;
                            // A "fin" command with no second part makes this index throw; the
                            // catch logs the message and returns false.
                            dateCommand = arrCommand[1];
                            guid = Guid.NewGuid().ToString();
                            LogManager.Activity.Instance.Log("SYS002", "CommandFile was found. ", "", "Y");
                            return true;

                        }
                    }
                    return false;
 
                }
                else
                    return false;
            }
            catch(Exception ex)
            {
                LogManager.Activity.Instance.Log("SYS002", ex.Message, "Error", "N");
                return false;
            }
        }

        public static bool ValidateFileMatchCommand(string dateCmd,string fullName,string processID,out List<string> lstFileInCmd)
        {
            int firstLine = 0, dataCount = 0,found=0;
            // For a date part of "X" the pattern is "*X.csv", which matches every CSV file whose
            // name ends with that date part.
            var fileSet = "*" + dateCmd + ".csv";
            lstFileInCmd = new List<string>();

            try
            {
                var lstFileInFolder = FileManager.GetFileName(Directory.GetFiles(ConfigReader.Get("CONF:TriggerFolder"), fileSet));// get all filename in folder
                LogManager.Activity.Instance.Log("SYS002", "File Set is  : " + fileSet, "", "Y");

                lstFileInCmd = FileManager.GetFileCommandData(fullName, out firstLine, out dataCount); //get all filename in command file
                // The import goes ahead only when the two counts read from the command file agree
                // and enough listed names are found. For example, firstLine 3 and dataCount 3 with
                // only two names present gives found 2, so the method returns false.
                if (dataCount == firstLine)
                {
                    LogManager.Activity.Instance.Log("SYS002", "Number of File(s) in folder is equal to FirstLine in CommandFile.", "", "Y");

                    foreach (var commandName in lstFileInCmd)
                    {
                        // A name listed twice in the command file is counted twice.
                        if (lstFileInFolder.Contains(commandName))
                        {
                            found++;
                        }
                    }
                    if (found == firstLine)
                    {
                        LogManager.Activity.Instance.Log("SYS002", "All files' name in CommandFile were found in Landing Folder.", "", "Y");
                        return true;
                    }
                    else
                    {
                        LogManager.Activity.Instance.Log("SYS002", "All files' name in CommandFile were not found in Landing Folder.", "Fail", "Y");

                        return false;
                    }
                   
                }
                else
                {
                    LogManager.Activity.Instance.Log("SYS002", "Number of File(s) in folder is not equal to FirstLine in CommandFile.", "", "Y");

                    return false;
                }


              
                
            }
            catch(Exception ex)
            {
                // On an exception lstFileInCmd keeps whatever was last assigned: the empty list,
                // or the command file's names if reading the command file succeeded.
                LogManager.Activity.Instance.Log("SYS002", ex.Message, "Error", "N");
                return false;
            }
        }


    }
}
