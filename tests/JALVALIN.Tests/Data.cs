/*
 * Builds the CSV inputs the tests import and the date formats they use. Each entry maps a file
 * name to comma-separated text whose first line is the header, with dates written in ISO form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JALVALIN.Tests
{
    /// <summary>
    /// One file of each of the 16 types. C1 (a valid Thai ID) holds a live policy of every type, an
    /// AH policy that ended two years ago, riders, and life claims 30 and 400 days old. C2 holds
    /// only policies that ended two years ago.
    /// </summary>
    public static class Data
    {
        public const string C1Id = "1101700230708", C2Id = "3100600123450";
        /// <summary>
        /// Live ends a year from today, so policies using it count as running, and Old ended two
        /// years ago. Both follow the clock, so the data stays valid whenever the tests run.
        /// </summary>
        public static readonly DateTime Live = DateTime.Today.AddYears(1), Old = DateTime.Today.AddYears(-2);
        public static readonly DateTime RecentClaim = DateTime.Today.AddDays(-30), EarlierClaim = DateTime.Today.AddDays(-400);

        public static string Iso(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>
        /// th-TH formats with the Thai Buddhist calendar, so the year is 543 above the Gregorian
        /// one: 2025-01-01 gives 01/01/2568.
        /// </summary>
        public static string Thai(DateTime d) => d.ToString("dd/MM/yyyy", new CultureInfo("th-TH"));

        public static Dictionary<string, string> Full(string date)
        {
            const string policy = "pol_no,cus_id,plan_name,sum_insured,pol_start_date,pol_end_date";
            // Every policy starts a year before Old, three years ago, so it has begun whether it
            // is live or ended.
            string start = Iso(Old.AddYears(-1)), live = Iso(Live), old = Iso(Old);
            var files = new Dictionary<string, string>
            {
                ["customer"] = $"cus_id,thaiid,thfirstname,thlastname\nC1,{C1Id},สมชาย,ใจดี\nC2,{C2Id},Somsri,Rakdee",
                ["policy_li"] = $"{policy}\nL1,C1,Life,1000000,{start},{live}\nL2,C2,Life,5000,{start},{old}",
                ["policy_mv"] = $"{policy},plateno,province\nMV1,C1,Car,500000,{start},{live},1กข1234,Bangkok\nMV2,C2,Car,1,{start},{old},9ZZ9999,Bangkok",
                ["policy_fi"] = $"{policy},assetname\nFI1,C1,Fire,200000,{start},{live},Warehouse 9\nFI2,C2,Fire,1,{start},{old},Shed",
                ["claim_li"] = $"claim_no,pol_no,claim_date,claim_amount\nCL1,L1,{Iso(RecentClaim)},300\nCL2,L1,{Iso(EarlierClaim)},50",
                ["claim_nonli"] = "claim_no,pol_no,claim_date,claim_amount\nCN1,AH1," + Iso(RecentClaim) + ",700",
                ["policy_ah"] = $"{policy}\nAH1,C1,AH,1000,{start},{live}\nAH2,C1,AH old,1000,{start},{old}"
            };
            foreach (var t in new[] { "ci", "mc", "mi", "pa", "ta" })
            {
                files["policy_" + t] = $"{policy}\n{t.ToUpper()}1,C1,{t},1000,{start},{live}";
            }

            foreach (var t in new[] { "ah", "ci", "mi", "pa" })
            {
                files["rider_" + t] = $"pol_no,rider_code,sum_insured\nL1,R{t.ToUpper()},100";
            }

            // Keys become file names such as policy_li_full_20250101.csv. The seven literal
            // entries plus five policies and four riders make sixteen files.
            return files.ToDictionary(x => $"{x.Key}_full_{date}.csv", x => x.Value);
        }
    }
}
