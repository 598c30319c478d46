using System.Collections.Generic;
using System.IO;
using System.Linq;
using QUALAREL_CONF;
using QUALAREL_DL;
using QUALAREL_DL.Models;

namespace JALVALIN.Controller
{
    /// <summary>
    /// File names and moves between the configured folders; each folder setting ends with '/'.
    /// </summary>
    public class FileManager
    {
        /// <summary>
        /// The parts of a file name without its extension, e.g. "fin_20250101.txt" gives
        /// ["fin", "20250101"].
        /// </summary>
        public static string[] GetFileCommand(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName).Split('_');
        }

        /// <summary>
        /// Reads a command file of the trigger folder: firstLine is the count on its first line,
        /// dataCount the number of file names listed after it.
        /// </summary>
        public static List<string> GetFileCommandData(string fullName, out int firstLine, out int dataCount)
        {
            var lines = File.ReadAllLines(ConfigReader.Get("CONF:TriggerFolder") + fullName);
            firstLine = int.Parse(lines[0].Trim());
            var names = lines.Skip(1).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            dataCount = names.Count;
            return names;
        }

        public static List<string> GetFileName(string[] paths)
        {
            return paths.Select(Path.GetFileName).ToList();
        }

        /// <summary>
        /// type_option_yyyyMMdd.csv: the type is every part before the last two, the option the
        /// part before the date.
        /// </summary>
        public static List<FileObject> GetFileList(List<string> fileNames)
        {
            return fileNames.Select(name =>
            {
                var parts = GetFileCommand(name);
                return new FileObject
                {
                    FileName = name,
                    FileType = string.Join("_", parts.Take(parts.Length - 2)),
                    FileOption = parts.Length > 1 ? parts[parts.Length - 2] : "",
                    FileInProgressPath = ConfigReader.Get("CONF:InProgressFolder") + name
                };
            }).ToList();
        }

        public static bool MoveFileTo(FileObject obj, EnumMoveType from, EnumMoveType to)
        {
            return MoveFileTo(GetFolder(from) + obj.FileName, GetFolder(to) + obj.FileName);
        }

        /// <summary>
        /// False when there is no file to move; a file already at the destination is replaced.
        /// </summary>
        public static bool MoveFileTo(string source, string destination)
        {
            if (!File.Exists(source))
            {
                return false;
            }

            File.Move(source, destination, true);
            return true;
        }

        public static void DeleteFileInError()
        {
            DeleteFiles(ConfigReader.Get("CONF:ErrorFolder"));
        }

        public static void DeleteFileInCompleted()
        {
            DeleteFiles(ConfigReader.Get("CONF:CompletedFolder"));
        }

        private static void DeleteFiles(string folder)
        {
            foreach (var file in Directory.GetFiles(folder))
            {
                File.Delete(file);
            }
        }

        private static string GetFolder(EnumMoveType type)
        {
            switch (type)
            {
                case EnumMoveType.InProgress:
                    return ConfigReader.Get("CONF:InProgressFolder");
                case EnumMoveType.Achieve:
                    return ConfigReader.Get("CONF:AchieveFolder");
                case EnumMoveType.Error:
                    return ConfigReader.Get("CONF:ErrorFolder");
                default:
                    return ConfigReader.Get("CONF:TriggerFolder");
            }
        }
    }
}
