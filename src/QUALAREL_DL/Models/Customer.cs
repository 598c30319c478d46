/*
 * Holds a customer as a row with one list per policy type, and shapes it for the look-up's answer.
 * ToType keeps only the identity fields and records which search field found the customer.
 * ToOutput maps each customer to GWCustomer: it writes every date as text and tags each rider with
 * its type. It flattens the eight non-life lists into one list, in the order AH, CI, FI, MC, MI,
 * MV, PA, TA.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CsvHelper.Configuration.Attributes;
using QUALAREL_DL.GWModels.Life;
using QUALAREL_DL.GWModels.NonLife;
using QUALAREL_DL.Models.Life;

namespace QUALAREL_DL.Models
{
    /// <summary>
    /// A row of T_Customer; in V_Customer_Policy it carries its policies of every type.
    /// </summary>
    public class Customer
    {
        public string cus_id { get; set; }
        public string thaiid { get; set; }
        public string thfirstname { get; set; }
        public string thlastname { get; set; }
        /// <summary>
        /// Ignore keeps the search fields out of CSV mapping; in this file they are set by ToType.
        /// </summary>
        [Ignore]
        public string searchtype { get; set; }
        [Ignore]
        public string searchvalue { get; set; }
        /// <summary>
        /// ToOutput calls Select on the policy lists without a null check, so each list must be
        /// present, even if empty, on every customer passed to it.
        /// </summary>
        public List<LifePolicy> policy_li { get; set; }
        public List<Policy> policy_ah { get; set; }
        public List<Policy> policy_ci { get; set; }
        public List<FIPolicy> policy_fi { get; set; }
        public List<Policy> policy_mc { get; set; }
        public List<Policy> policy_mi { get; set; }
        public List<MVPolicy> policy_mv { get; set; }
        public List<Policy> policy_pa { get; set; }
        public List<Policy> policy_ta { get; set; }

        /// <summary>
        /// The customer without its policies, with the input field it was found by (type) and
        /// that field's value.
        /// </summary>
        public Customer ToType(AccidentInput input, string type)
        {
            // type must be the exact name of an AccidentInput property. For example, "thaiid" sets
            // searchvalue to input.thaiid, while any other name leaves it null through the ?. on
            // GetProperty.
            return new Customer
            {
                cus_id = this.cus_id,
                thaiid = this.thaiid,
                thfirstname = this.thfirstname,
                thlastname = this.thlastname,
                searchtype = type,
                searchvalue = typeof(AccidentInput).GetProperty(type)?.GetValue(input) as string
            };
        }

        /// <summary>
        /// The output models of the customers; dates are written with dateFormat in th-TH
        /// (Buddhist era), dd/MM/yyyy when it is empty.
        /// </summary>
        public static List<GWCustomer> ToOutput(List<Customer> customers, string dateFormat)
        {
            // th-TH uses the Thai Buddhist calendar, so 1 January 2025 is written 01/01/2568 with
            // the default format.
            var culture = new CultureInfo("th-TH");
            Func<DateTime, string> date = d => d.ToString(string.IsNullOrEmpty(dateFormat) ? "dd/MM/yyyy" : dateFormat, culture);
            // The MV and FI lists keep their subtype when passed as Policy, so the casts fill
            // plate, province and asset name for those types and leave them null for the others.
            Func<string, IEnumerable<Policy>, IEnumerable<GWNonLifePolicy>> nonLife = (type, list) => list.Select(p => new GWNonLifePolicy
            {
                type = type,
                pol_no = p.pol_no,
                plan_name = p.plan_name,
                sum_insured = p.sum_insured,
                pol_start_date = date(p.pol_start_date),
                pol_end_date = date(p.pol_end_date),
                plateno = (p as MVPolicy)?.plateno,
                province = (p as MVPolicy)?.province,
                assetname = (p as FIPolicy)?.assetname
            });
            // A life policy with no rider list gives no riders instead of throwing. The four lists
            // are merged, each rider tagged AH, CI, MI or PA in that order.
            Func<string, List<Rider>, IEnumerable<GWRider>> riders = (type, list) => (list ?? new List<Rider>())
                .Select(r => new GWRider { type = type, rider_code = r.rider_code, sum_insured = r.sum_insured });

            // Claims come out empty unless getLiClaim has already filled each life policy's
            // claims.
            return customers.Select(c => new GWCustomer
            {
                searchtype = c.searchtype,
                searchvalue = c.searchvalue,
                cus_id = c.cus_id,
                thaiid = c.thaiid,
                thfirstname = c.thfirstname,
                thlastname = c.thlastname,
                life = c.policy_li.Select(p => new GWLifePolicy
                {
                    pol_no = p.pol_no,
                    plan_name = p.plan_name,
                    sum_insured = p.sum_insured,
                    pol_start_date = date(p.pol_start_date),
                    pol_end_date = date(p.pol_end_date),
                    riders = riders("AH", p.rider_ah).Concat(riders("CI", p.rider_ci)).Concat(riders("MI", p.rider_mi)).Concat(riders("PA", p.rider_pa)).ToList(),
                    claims = (p.claims ?? new List<LifeClaim>()).Select(x => new GWClaim { claim_no = x.claim_no, claim_date = date(x.claim_date), claim_amount = x.claim_amount }).ToList()
                }).ToList(),
                nonlife = nonLife("AH", c.policy_ah).Concat(nonLife("CI", c.policy_ci)).Concat(nonLife("FI", c.policy_fi))
                    .Concat(nonLife("MC", c.policy_mc)).Concat(nonLife("MI", c.policy_mi)).Concat(nonLife("MV", c.policy_mv))
                    .Concat(nonLife("PA", c.policy_pa)).Concat(nonLife("TA", c.policy_ta)).ToList()
            }).ToList();
        }
    }
}
