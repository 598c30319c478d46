/*
 * Finds customers by the look-up's search fields and attaches their dated life claims. GetAccident
 * adds one equality or element-match condition per filled field and combines them with AND.
 * getLiClaim then queries the life claim collection once per life policy. It writes each result
 * into the customers it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Driver;
using QUALAREL_DL.Common;
using QUALAREL_DL.Models;
using QUALAREL_DL.Models.Life;

namespace QUALAREL_DL.Repository
{
    public class CustomerRepo : BaseRepository<Customer>
    {
        /// <summary>
        /// cus_id is the key that CreateDataFromFileToUpdate matches rows on for this collection.
        /// </summary>
        public CustomerRepo(string collectionName) : base(collectionName, "cus_id") { }

        /// <summary>
        /// The customers that match every search field given (a plate number counts only with its
        /// province); null when none matches.
        /// </summary>
        public List<Customer> GetAccident(AccidentInput input)
        {
            var f = Builders<Customer>.Filter;
            var filters = new List<FilterDefinition<Customer>>();
            if (!string.IsNullOrEmpty(input.thaiid)) filters.Add(f.Eq(x => x.thaiid, input.thaiid));
            if (!string.IsNullOrEmpty(input.thfirstname)) filters.Add(f.Eq(x => x.thfirstname, input.thfirstname));
            if (!string.IsNullOrEmpty(input.thlastname)) filters.Add(f.Eq(x => x.thlastname, input.thlastname));
            // A plate number without its province, or a province without a plate number, adds no
            // condition.
            if (!string.IsNullOrEmpty(input.plateno) && !string.IsNullOrEmpty(input.province))
            {
                filters.Add(f.ElemMatch(x => x.policy_mv, p => p.plateno == input.plateno && p.province == input.province));
            }
            if (!string.IsNullOrEmpty(input.assetname)) filters.Add(f.ElemMatch(x => x.policy_fi, p => p.assetname == input.assetname));

            // With no search field filled, the list is empty and the AND of no conditions matches
            // every customer.
            var customers = this.Collection.Find(f.And(filters)).ToList();
            return customers.Count > 0 ? customers : null;
        }

        /// <summary>
        /// Sets each life policy's claims to its T_Claim_Life rows dated from start to end.
        /// </summary>
        public List<Customer> getLiClaim(List<Customer> customers, DateTime start, DateTime end)
        {
            var claimRepo = new LifeClaimRepo("T_Claim_Life");
            // Each customer needs a policy_li list here. Claims are set on the objects passed in,
            // which are then returned.
            foreach (var policy in customers.SelectMany(c => c.policy_li))
            {
                // Both bounds are inclusive. For example, an end of 31/12 at 00:00 still leaves
                // out a claim recorded later that day.
                policy.claims = claimRepo.Get(x => x.pol_no == policy.pol_no && x.claim_date >= start && x.claim_date <= end);
            }
            return customers;
        }
    }
}
