/*
 * Drives one import run. Run attaches three static handlers to the FilesWatcher events and starts
 * watching the configured trigger folder for the configured file types. When a file is reported
 * ready, OnFileReady ignores the event data and rescans the trigger folder through
 * ValidationManager, first for a command file and then for the files that command file lists. It
 * then loads those files through FileManager and hands each to its own DataManager under one new
 * process ID, counting accepted and rejected files. Finally it runs DataManager's static steps,
 * clears error and completed files, and writes a summary upload log.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using QUALAREL_DL.Models;
using QUALAREL_DL.Repository;
using JALVALIN.Controller;
using JALVALIN.Handler;
using System.Collections.Generic;
using QUALAREL_CONF;
using System.Linq;
using System.Threading.Tasks;

namespace JALVALIN.Controller
{

    public class FileMonitor
    {
        private string _path = string.Empty; // All of Argument path

        public FileMonitor(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Event subscriptions add up, so calling Run more than once attaches each handler again,
        /// and every ready file would then be handled once per call. The handlers are attached
        /// before Watch is called, so they are in place when watching starts.
        /// </summary>
        public static void Run()
        {

            LogManager.Activity.Instance.Log("SYS001", "BackEnd Process Start", "", "N");

            var path = ConfigReader.Get("CONF:TriggerFolder");
            var filterFiles = ConfigReader.GetArray("CONF:FileTypes");
            FilesWatcher.OnFileReady += OnFileReady;
            FilesWatcher.OnNewMessage += OnNewMessage;
            FilesWatcher.OnFileChangedEvents += OnFileChanged;
            FilesWatcher.Instance.Watch(path, filterFiles);

            LogManager.Activity.Instance.Log("SYS001", "Config file Path: " + path + " File Types: " + string.Join(",", filterFiles.ToArray()), "", "N");
        }

        private static void OnFileChanged(object sender, FileSystemEventArgs e)
        {
        }
        private static void OnNewMessage(object sender, string str)
        {
            Console.WriteLine(str);
        }
        private static async void OnFileReady(object sender, FileChangeEventArgs e)
        {

            List<string> lstFileInCmd = new List<string>();
            string fullName, dateCommand, guid;
            // Both checks must pass before any data work is done. The processid created below tags
            // this run's logs and DataManager work, while the guid from the first check is the
            // value passed on to ValidateFileMatchCommand.
            if (ValidationManager.ValidateCheckFileCommit(out dateCommand, out fullName, out guid))
            {
                int impSuccess, impFail;
                String processid = Guid.NewGuid().ToString();
                LogManager.Activity.Instance.Log("SYS002", "Process ID Created, ID : " + processid, "", "Y");
                if (ValidationManager.ValidateFileMatchCommand(dateCommand, fullName, guid, out lstFileInCmd))
                {
                    impSuccess = 0;
                    impFail = 0;

                    var lstFileObject = FileManager.GetFileList(lstFileInCmd);

                    // A null or empty file list is logged as a failure, and caching, the static
                    // steps and file cleanup are all skipped.
                    if (lstFileObject != null && lstFileObject.Count() > 0)
                    {
                        // Only the exact config value "1" selects the parallel path; any other
                        // value runs the files one after another.
                        if(ConfigReader.Get("CONF:IsParallel") == "1")
                        {
                            // int.Parse throws if MaxParallelCore is not a number, and
                            // MaxDegreeOfParallelism rejects zero and values below -1, so the
                            // setting must hold a positive count or -1.
                            var parallelOption = new ParallelOptions
                            {
                                MaxDegreeOfParallelism = int.Parse(ConfigReader.Get("CONF:MaxParallelCore"))
                            };
                            // Parallel.ForEach returns only after every item is processed, so both
                            // counters are final before the static steps run. Each item gets its
                            // own DataManager, so no instance is shared between threads.
                            Parallel.ForEach(lstFileObject, parallelOption, data =>
                            {
                                DataManager dataMgr = new DataManager(processid);
                                if (dataMgr.KeepDataToCache(data))
                                {
                                    // All parallel iterations share these counters, so they are
                                    // updated atomically; a plain increment could lose counts.
                                    Interlocked.Increment(ref impSuccess);
                                }
                                else
                                {
                                    Interlocked.Increment(ref impFail);
                                }
                            });
                        }
                        else
                        {
                            foreach (var data in lstFileObject)
                            {
                                DataManager dataMgr = new DataManager(processid);
                                if (dataMgr.KeepDataToCache(data))
                                {
                                    impSuccess += 1;
                                }
                                else
                                {
                                    impFail += 1;
                                }
                            }
                        }

                        // These run once per batch, after every file has been cached, whatever the
                        // mix of successes and failures.
                        DataManager.KeepStaticCommand(fullName, processid);
                        DataManager.CreatestaticLiPolicyClaimRider();
                        DataManager.CreatestaticCustomerPolicy();

                        FileManager.DeleteFileInError();
                        FileManager.DeleteFileInCompleted();

                        // For 3 accepted and 1 rejected file the result reads "Process Result: 3
                        // file(s) completed.1 file(s) rejected."; the data count argument is left
                        // empty.
                        LogManager.Upload.Instance.Log("Summary Import", "Process Result: "+impSuccess.ToString() + " file(s) completed." + impFail.ToString() + " file(s) rejected.", "Finished", "", processid);


                        LogManager.Activity.Instance.Log("SYS004", "*** Finish import Data To DB", "Success", "N");
                    }
                    else
                    {
                        LogManager.Activity.Instance.Log("SYS002","Stopped. Unexpected.", "Fail", "N");
                    }

                }
                else
                {
                    // Reached when the listed files do not match the command file; when no command
                    // file is found at all, nothing is logged here.
                    LogManager.Activity.Instance.Log("SYS002", "Stopped. Unexpected.", "Fail", "N");
                }
            }
            
        }
    }


}
