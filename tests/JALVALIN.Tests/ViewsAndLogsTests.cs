/*
 * xUnit tests run against a shared service fixture and check three back-end behaviours. Non-life
 * claim views join claims to their policies, and the keep command moves a file from inbox to
 * completed under the fixture's root. Log readers return entries newest first, and access logs can
 * be read back by a request-time range. The tests read and write shared database collections and
 * files, so they rely on the state the fixture sets up.
 */
using System;
using System.IO;
using System.Linq;
using JALVALIN.Controller;
using MongoDB.Bson;
using QUALAREL_DL.Common;
using QUALAREL_DL.Models;
using Xunit;

namespace JALVALIN.Tests
{
    /// <summary>
    /// Putting this class in the "service" collection shares the fixture and keeps these tests from
    /// running in parallel with others in that collection.
    /// </summary>
    [Collection("service")]
    public class ViewsAndLogsTests
    {
        private readonly ServiceFixture service;

        public ViewsAndLogsTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void NonLifeClaimViewsJoinClaimsByPolicy()
        {
            Assert.True(new DataManager("views").CreateNonLiPolicyClaim());

            // Each policy number maps to its claims array. AH2 maps to an empty array, which shows
            // policies without claims still appear in the view.
            var ah = new BaseRepository<BsonDocument>("V_Policy_AH_Claim").Get().ToDictionary(x => x["pol_no"].AsString, x => x["claims"].AsBsonArray);
            Assert.Equal("CN1", ah["AH1"].Single()["claim_no"].AsString);
            Assert.Empty(ah["AH2"]);
            foreach (var type in new[] { "CI", "FI", "MC", "MI", "MV", "PA", "TA" })
            {
                Assert.NotEmpty(new BaseRepository<BsonDocument>($"V_Policy_{type}_Claim").Get());
            }
        }

        [Fact]
        public void KeepCommandMovesTheCommandToCompleted()
        {
            // The command file must exist in inbox first, since KeepCommand receives only the file
            // name.
            File.WriteAllText(this.service.Root + "inbox/keep_20250106.txt", "0");
            Assert.True(new DataManager("keep").KeepCommand("keep_20250106.txt"));
            Assert.True(File.Exists(this.service.Root + "completed/keep_20250106.txt"));
            Assert.False(File.Exists(this.service.Root + "inbox/keep_20250106.txt"));
        }

        [Fact]
        public void LogsComeBackNewestFirstAndByRange()
        {
            var activity = LogManager.Activity.Instance.GetAll();
            var upload = LogManager.Upload.Instance.GetAll();
            Assert.Contains(activity, x => x.ActivityDetail == "BackEnd Process Start");
            Assert.Contains(upload, x => x.UploadType == "Summary Import");
            // The dates must equal their own descending sort, so the entries come newest first;
            // equal dates still pass.
            Assert.Equal(activity.Select(x => x.CreateDate).OrderByDescending(x => x), activity.Select(x => x.CreateDate));
            Assert.Equal(upload.Select(x => x.CreateDate).OrderByDescending(x => x), upload.Select(x => x.CreateDate));

            // The 1 May 2001 entry falls inside the 2001-01-01 to 2002-01-01 range, and the 2003
            // entry falls outside it, so Single shows the range excludes it.
            var inside = new DateTime(2001, 5, 1, 10, 0, 0, DateTimeKind.Local);
            LogManager.Access.Instance.Log(new LogRequestResponse { RequestTime = inside, ResponseTime = inside.AddSeconds(1) });
            LogManager.Access.Instance.Log(new LogRequestResponse { RequestTime = inside.AddYears(2), ResponseTime = inside.AddYears(2) });
            Assert.Equal(inside, LogManager.Access.Instance.GetByrange(new DateTime(2001, 1, 1), new DateTime(2002, 1, 1)).Single().RequestTime);
        }
    }
}
