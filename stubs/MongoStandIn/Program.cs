// Starts the MongoDB stand-in (see Server.cs): dotnet run --project stubs/MongoStandIn -- <port>
using System;
using System.Threading;

namespace MongoStandIn
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var server = Server.Start(args.Length > 0 ? int.Parse(args[0]) : 27017);
            Console.WriteLine("MongoDB stand-in listening on localhost:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
