// The accident look-up: dotnet run --project examples/AccidentLookup -- '{"thaiid":"1101700230708"}'
using System;
using JALVALIN.Controller;
using QUALAREL_DL.Models;

namespace AccidentLookup
{
    public class Program
    {
        public static void Main(string[] args)
        {
            // The first argument is the JSON of the search fields, such as thaiid, matched to
            // AccidentInput by property name; running with no argument throws here.
            var input = Newtonsoft.Json.JsonConvert.DeserializeObject<AccidentInput>(args[0]);
            var result = AccidentManager.Instance.GetAccidentPolicy(input);
            Console.WriteLine(result.Code);
            Console.WriteLine(result.Data);
        }
    }
}
