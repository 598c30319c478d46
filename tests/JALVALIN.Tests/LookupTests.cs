/*
 * Calls AccidentManager's lookup directly against the data the shared fixture imported. Each test
 * checks the status code and the JSON customers returned for Thai ID, name, plate and asset
 * searches, the error codes for bad or unmatched input, and the Thai ID check digit.
 */
using System.Linq;
using JALVALIN.Controller;
using Newtonsoft.Json;
using QUALAREL_DL.GWModels.Life;
using QUALAREL_DL.Models;
using Xunit;

namespace JALVALIN.Tests
{
    [Collection("service")]
    public class LookupTests
    {
        public LookupTests(ServiceFixture service)
        {
        }

        private static ResponseModel Find(AccidentInput input) => AccidentManager.Instance.GetAccidentPolicy(input);

        [Fact]
        public void ThaiIdReturnsLivePoliciesWithRidersAndClaimsInTheWindow()
        {
            // The window runs from the day before the recent claim to its own day, in Thai dates,
            // so CL1 falls inside and CL2, 400 days old, does not.
            var input = new AccidentInput { thaiid = Data.C1Id, occurrencedatestart = Data.Thai(Data.RecentClaim.AddDays(-1)), occurrencedateend = Data.Thai(Data.RecentClaim) };
            var result = Find(input);

            Assert.Equal(200, result.Code);
            var customer = JsonConvert.DeserializeObject<GWCustomer[]>(result.Data).Single();
            // Take(7) stops before the TA policies, whose count changes when the diff test has
            // already added TA9.
            Assert.Equal(new[] { "AH1", "CI1", "FI1", "MC1", "MI1", "MV1", "PA1" }, customer.nonlife.Select(x => x.pol_no).Take(7));
            Assert.DoesNotContain("AH2", customer.nonlife.Select(x => x.pol_no));
            var life = customer.life.Single();
            Assert.Equal(4, life.riders.Count);
            Assert.Equal("CL1", life.claims.Single().claim_no);
            Assert.Equal(Data.Thai(Data.RecentClaim), life.claims.Single().claim_date);
            Assert.Equal(Data.Thai(Data.Live), life.pol_end_date);

            // Moving the window to one and two days after the claim leaves the life policy with no
            // claims.
            input.occurrencedatestart = Data.Thai(Data.RecentClaim.AddDays(1));
            input.occurrencedateend = Data.Thai(Data.RecentClaim.AddDays(2));
            Assert.Empty(JsonConvert.DeserializeObject<GWCustomer[]>(Find(input).Data).Single().life.Single().claims);
        }

        [Fact]
        public void NamePlateAndAssetFindTheirCustomer()
        {
            foreach (var input in new[] { new AccidentInput { thfirstname = "สมชาย", thlastname = "ใจดี" }, new AccidentInput { plateno = "1กข1234", province = "Bangkok" }, new AccidentInput { assetname = "Warehouse 9" } })
            {
                var result = Find(input);
                Assert.Equal(200, result.Code);
                Assert.Equal("C1", JsonConvert.DeserializeObject<GWCustomer[]>(result.Data).Single().cus_id);
            }
        }

        /// <summary>
        /// C2, Somsri, 9ZZ9999 and Shed belong only to ended policies and give 434, 438, 439 and
        /// 440. A failing check digit gives 433, and a plate without a province gives 400.
        /// </summary>
        [Theory]
        [InlineData("{}", 400)]
        [InlineData("{'thaiid':'1101700230707'}", 433)]
        [InlineData("{'thaiid':'1234567890121'}", 404)]
        [InlineData("{'thaiid':'3100600123450'}", 434)]
        [InlineData("{'thfirstname':'Somsri'}", 438)]
        [InlineData("{'plateno':'9ZZ9999','province':'Bangkok'}", 439)]
        [InlineData("{'assetname':'Shed'}", 440)]
        [InlineData("{'plateno':'1กข1234'}", 400)]
        public void CodesForBadInputAndNoLivePolicy(string input, int code)
        {
            var result = Find(JsonConvert.DeserializeObject<AccidentInput>(input));
            Assert.Equal(code, result.Code);
            // Every error reply wraps the result's Name and Message into a JSON error field.
            Assert.Equal("{\"error\":\"" + result.Name + " - " + result.Message + "\"}", result.Data);
        }

        [Theory]
        [InlineData("1101700230708", true)]
        [InlineData("1101700230707", false)]
        [InlineData("110170023070", false)]
        [InlineData("11017002307O8", false)]
        public void ThaiIdCheckDigit(string id, bool valid)
        {
            Assert.Equal(valid, QUALAREL_CONF.Utility.IsValidCheckPersonID(id));
        }
    }
}
