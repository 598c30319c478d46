using System.Linq;
using CsvHelper;

namespace QUALAREL_CONF
{
    public class Utility
    {
        /// <summary>
        /// A Thai person ID has 13 digits; the last is (11 - sum of the first twelve, each times
        /// 13 down to 2, mod 11) mod 10.
        /// </summary>
        public static bool IsValidCheckPersonID(string id)
        {
            if (id == null || id.Length != 13 || !id.All(char.IsAsciiDigit))
            {
                return false;
            }

            int sum = 0;
            for (int i = 0; i < 12; i++)
            {
                sum += (id[i] - '0') * (13 - i);
            }

            return (11 - sum % 11) % 10 == id[12] - '0';
        }

        /// <summary>
        /// Row, field and raw text of a CSV fault, e.g. "Row: 3, Field: pol_end_date, Text: 2025-13-01".
        /// </summary>
        public static string GetCsvExceptionInfo(CsvHelperException ex)
        {
            var conversion = ex as CsvHelper.TypeConversion.TypeConverterException;
            var field = conversion?.MemberMapData?.Names.FirstOrDefault();
            var text = conversion?.Text;
            return $"Row: {ex.Context?.Parser?.Row}, Field: {field ?? ex.Context?.Reader?.CurrentIndex.ToString()}, Text: {text}, {ex.Message.Split('\n')[0]}";
        }
    }
}
