using System;
using System.IO;
using System.Threading;
using JALVALIN.Controller;
using QUALAREL_DL.Repository;

namespace JALVALIN
{
    /// <summary>
    /// The import service: loads the response codes, then watches the trigger folder until stopped.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            Start();
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start()
        {
            var repo = new ResponseCodeRepo("ResponseCode");
            repo.DropCollection();
            repo.CreateDataFromFile(Path.Combine(AppContext.BaseDirectory, "ResponseCode.csv"), true, out int line);
            Console.WriteLine(line + " response code(s) loaded.");
            FileMonitor.Run();
        }
    }
}
