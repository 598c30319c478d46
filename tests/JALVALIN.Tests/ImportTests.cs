/*
 * Runs the import service end to end through the shared fixture. Tests drop CSV files and a
 * command file into its inbox, wait for the run to end, then check the Mongo collections, the
 * upload log and the folders. The fixture's import of Data.Full for 20250101 has already run
 * before any test, so the first test checks its results directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALVALIN.Controller;
using Newtonsoft.Json;
using QUALAREL_DL.Models;
using QUALAREL_DL.Repository;
using Xunit;

namespace JALVALIN.Tests
{
    [Collection("service")]
    public class ImportTests
    {
        private readonly ServiceFixture service;

        public ImportTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// Ordering by cus_id and serializing to JSON gives a string by which two imports can be
        /// compared.
        /// </summary>
        private static string CustomerView() => JsonConvert.SerializeObject(new CustomerRepo("V_Customer_Policy").Get().OrderBy(x => x.cus_id));

        [Fact]
        public void FullImportLoadsEveryTypeAndParallelGivesTheSame()
        {
            var sequential = CustomerView();
            var c1 = new CustomerRepo("V_Customer_Policy").Get(x => x.cus_id == "C1").Single();
            Assert.All(new IEnumerable<Policy>[] { c1.policy_li, c1.policy_ah, c1.policy_ci, c1.policy_fi, c1.policy_mc, c1.policy_mi, c1.policy_mv, c1.policy_pa, c1.policy_ta }, x => Assert.NotEmpty(x));
            Assert.Equal(new[] { "RAH", "RCI", "RMI", "RPA" }, new[] { c1.policy_li[0].rider_ah, c1.policy_li[0].rider_ci, c1.policy_li[0].rider_mi, c1.policy_li[0].rider_pa }.Select(x => x.Single().rider_code));
            Assert.Equal(2, new LifeClaimRepo("T_Claim_Life").Get().Count);
            // All sixteen files of the first import end up in the archive folder, and the command
            // file leaves the inbox.
            Assert.Equal(16, Directory.GetFiles(this.service.Root + "archive/", "*_20250101.csv").Length);
            Assert.DoesNotContain("fin_20250101.txt", Directory.GetFiles(this.service.Root + "inbox/").Select(Path.GetFileName));

            // The second full import runs with IsParallel set, and the view must read the same as
            // after the sequential one. The finally block clears the variable so it does not carry
            // into other tests.
            Environment.SetEnvironmentVariable("CONF__IsParallel", "1");
            try
            {
                Assert.Equal("Process Result: 16 file(s) completed.0 file(s) rejected.", this.service.Import(Data.Full("20250102"), "fin_20250102.txt"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("CONF__IsParallel", null);
            }

            Assert.Equal(sequential, CustomerView());
        }

        [Fact]
        public void DiffUpdatesOneRowAndAddsAnother()
        {
            // TA1 already exists from the first import and is changed, while TA9 is new, so
            // afterwards the table holds exactly these two rows.
            var diff = new Dictionary<string, string> { ["policy_ta_diff_20250103.csv"] = $"pol_no,cus_id,plan_name,sum_insured,pol_start_date,pol_end_date\nTA1,C1,TA gold,2000,2025-01-01,{Data.Iso(Data.Live)}\nTA9,C1,TA new,1,2025-01-01,{Data.Iso(Data.Live)}" };
            Assert.Equal("Process Result: 1 file(s) completed.0 file(s) rejected.", this.service.Import(diff, "fin_20250103.txt"));

            var rows = new TAPolicyRepo("T_Policy_TA").Get().OrderBy(x => x.pol_no).ToList();
            Assert.Equal(new[] { "TA1:TA gold:2000", "TA9:TA new:1" }, rows.Select(x => $"{x.pol_no}:{x.plan_name}:{x.sum_insured}"));
        }

        [Fact]
        public void BadCsvUnknownTypeAndUnknownOptionAreRejected()
        {
            // Each file fails for its own reason: month 13 and day 45 in claim_date, a type with
            // no table, and an option written in upper case.
            var files = new Dictionary<string, string>
            {
                ["claim_nonli_diff_20250104.csv"] = "claim_no,pol_no,claim_date,claim_amount\nCN1,AH1,2025-13-45,1",
                ["unknown_full_20250104.csv"] = "a,b\n1,2",
                ["policy_ci_FULL_20250104.csv"] = "pol_no,cus_id,plan_name,sum_insured,pol_start_date,pol_end_date\nCI8,C1,ci,1,2025-01-01,2025-12-31"
            };
            Assert.Equal("Process Result: 0 file(s) completed.3 file(s) rejected.", this.service.Import(files, "fin_20250104.txt"));
            // The rejected upper-case file stays in the inbox, the failure log names claim_date on
            // the second line, the non-life claims still hold only the recent date, and the error
            // folder stays empty.
            Assert.True(File.Exists(this.service.Root + "inbox/policy_ci_FULL_20250104.csv"));

            var fault = LogManager.Upload.Instance.GetAll().First(x => x.UploadType == "claim_nonli" && x.UploadStatus == "Fail").UploadResult;
            Assert.Contains("Row: 2, Field: claim_date", fault);
            Assert.Equal(Data.RecentClaim, new NonLifeClaimRepo("T_Claim_NonLife").Get().Single().claim_date);
            Assert.Empty(Directory.GetFiles(this.service.Root + "error/"));
        }

        /// <summary>
        /// The command either gives a count of two while listing one file, or names a second file
        /// that is never written, so the run stops without loading CI7.
        /// </summary>
        [Theory]
        [InlineData("2\npolicy_ci_full_20250105.csv")]
        [InlineData("2\npolicy_ci_full_20250105.csv\npolicy_mc_full_20250105.csv")]
        public void CommandThatDoesNotMatchItsFilesLoadsNothing(string command)
        {
            var files = new Dictionary<string, string> { ["policy_ci_full_20250105.csv"] = "pol_no,cus_id,plan_name,sum_insured,pol_start_date,pol_end_date\nCI7,C1,ci,1,2025-01-01,2025-12-31" };
            try
            {
                Assert.Equal("Stopped. Unexpected.", this.service.Import(files, "fin_20250105.txt", command));
                Assert.Equal("CI1", new CIPolicyRepo("T_Policy_CI").Get().Single().pol_no);
                Assert.True(File.Exists(this.service.Root + "inbox/policy_ci_full_20250105.csv"));
            }
            finally
            {
                // The command file is deleted from the inbox whether or not the asserts pass, so
                // the next case starts without it.
                File.Delete(this.service.Root + "inbox/fin_20250105.txt");
            }
        }

        [Fact]
        public void FileNamesGiveTypeOptionAndCommand()
        {
            var files = FileManager.GetFileList(new List<string> { "policy_mv_full_20250101.csv", "claim_nonli_diff_20250101.csv", "customer_full_20250101.csv" });
            Assert.Equal(new[] { "policy_mv/full", "claim_nonli/diff", "customer/full" }, files.Select(x => x.FileType + "/" + x.FileOption));
            Assert.Equal(this.service.Root + "inprogress/customer_full_20250101.csv", files[2].FileInProgressPath);
            Assert.Equal(new[] { "fin", "20250101" }, FileManager.GetFileCommand("fin_20250101.txt"));
        }
    }
}
