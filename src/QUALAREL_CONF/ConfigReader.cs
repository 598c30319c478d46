using System;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;

namespace QUALAREL_CONF
{
    /// <summary>
    /// Reads appsettings.json beside the program; an environment variable such as CONF__TriggerFolder
    /// overrides the key CONF:TriggerFolder. Each call reads the settings anew.
    /// </summary>
    public class ConfigReader
    {
        private static IConfiguration Build()
        {
            return new ConfigurationBuilder()
                .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), optional: false)
                .AddEnvironmentVariables()
                .Build();
        }

        public static string Get(string key)
        {
            return Build()[key];
        }

        public static string[] GetArray(string key)
        {
            return Build().GetSection(key).GetChildren().Select(x => x.Value).ToArray();
        }
    }
}
