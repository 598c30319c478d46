using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JALVALIN.Controller;
using Xunit;

namespace JALVALIN.Tests
{
    /// <summary>
    /// Starts the MongoDB stand-in and the import service (Program.Start) on folders of its own,
    /// then imports Data.Full once.
    /// </summary>
    public class ServiceFixture
    {
        public string Root { get; } = Directory.CreateTempSubdirectory("jalvalin").FullName + "/";

        public ServiceFixture()
        {
            var server = MongoStandIn.Server.Start(0);
            // directConnection=true makes the MongoDB driver talk to this one host without replica
            // set discovery.
            Environment.SetEnvironmentVariable("CONF__MongoServer", $"mongodb://localhost:{server.Port}/?directConnection=true");
            Environment.SetEnvironmentVariable("CONF__MongoDb", "test");
            foreach (var (key, folder) in new[] { ("TriggerFolder", "inbox/"), ("InProgressFolder", "inprogress/"), ("AchieveFolder", "archive/"), ("ErrorFolder", "error/"), ("CompletedFolder", "completed/") })
            {
                Directory.CreateDirectory(this.Root + folder);
                Environment.SetEnvironmentVariable("CONF__" + key, this.Root + folder);
            }

            Program.Start();
            this.Import(Data.Full("20250101"), "fin_20250101.txt");
        }

        /// <summary>
        /// Drops the data files and then the command into the trigger folder, and waits for the run
        /// to end: the new summary line, or "Stopped. Unexpected.".
        /// </summary>
        public string Import(Dictionary<string, string> files, string command, string commandText = null)
        {
            // The summary and stop counts are taken before any file is written, so only entries
            // from this run can raise them.
            int summaries = Summaries().Count, stops = Stops();
            foreach (var file in files)
            {
                File.WriteAllText(this.Root + "inbox/" + file.Key, file.Value);
            }

            File.WriteAllText(this.Root + "inbox/" + command, commandText ?? files.Count + "\n" + string.Join("\n", files.Keys));
            for (var end = DateTime.Now.AddSeconds(60); DateTime.Now < end; Thread.Sleep(100))
            {
                if (Summaries().Count > summaries)
                {
                    return Summaries()[0];
                }

                if (Stops() > stops)
                {
                    return "Stopped. Unexpected.";
                }
            }

            throw new TimeoutException("The import of " + command + " did not end.");
        }

        private static List<string> Summaries() => LogManager.Upload.Instance.GetAll().Where(x => x.UploadType == "Summary Import").Select(x => x.UploadResult).ToList();

        private static int Stops() => LogManager.Activity.Instance.GetAll().Count(x => x.ActivityDetail == "Stopped. Unexpected.");
    }

    /// <summary>
    /// Classes marked with the service collection share one ServiceFixture, and xUnit does not run
    /// them in parallel with each other.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
