/*
 * Defines the MongoDB views that join the loaded collections. They attach rider lists to life
 * policies, policies of every type to customers, and claims to non-life policies. The class uses
 * the base constructor without a collection, so only Database is set and the views are built
 * through it.
 */
using System.Linq;
using MongoDB.Bson;
using QUALAREL_DL.Common;

namespace QUALAREL_DL.Repository
{
    /// <summary>
    /// Builds the views: each is dropped, then created over its source with one $lookup a list.
    /// </summary>
    public class BsonDocumentRepo : BaseRepository<BsonDocument>
    {
        public void CreateLiPolicyRider(string source, string viewName)
        {
            CreateView(source, viewName, "pol_no", new[] { "T_Rider_AH", "T_Rider_CI", "T_Rider_MI", "T_Rider_PA" }, new[] { "rider_ah", "rider_ci", "rider_mi", "rider_pa" });
        }

        /// <summary>
        /// policy_li gets its rider lists only through V_Policy_LI_rider, the view
        /// CreateLiPolicyRider creates.
        /// </summary>
        public void CreateCustomerPolicy(string source, string viewName)
        {
            CreateView(source, viewName, "cus_id",
                new[] { "V_Policy_LI_rider", "T_Policy_AH", "T_Policy_CI", "T_Policy_FI", "T_Policy_MC", "T_Policy_MI", "T_Policy_MV", "T_Policy_PA", "T_Policy_TA" },
                new[] { "policy_li", "policy_ah", "policy_ci", "policy_fi", "policy_mc", "policy_mi", "policy_mv", "policy_pa", "policy_ta" });
        }

        public void CreateNonLiPolicyClaim(string source, string viewName)
        {
            CreateView(source, viewName, "pol_no", new[] { "T_Claim_NonLife" }, new[] { "claims" });
        }

        private void CreateView(string source, string viewName, string field, string[] from, string[] names)
        {
            // from and names pair up by index: for example, from[2] "T_Policy_CI" fills names[2]
            // "policy_ci". Each stage matches the same field name on both sides.
            var pipeline = from.Select((f, i) => new BsonDocument("$lookup", new BsonDocument
            {
                { "from", f }, { "localField", field }, { "foreignField", field }, { "as", names[i] }
            })).ToArray();
            // The view is dropped first so an existing definition is replaced and a new one can
            // take its name.
            this.Database.DropCollection(viewName);
            this.Database.CreateView<BsonDocument, BsonDocument>(viewName, source, pipeline);
        }
    }
}
