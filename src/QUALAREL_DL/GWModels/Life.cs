using System.Collections.Generic;
using QUALAREL_DL.GWModels.NonLife;

namespace QUALAREL_DL.GWModels.Life
{
    /// <summary>
    /// One customer of the look-up's answer: the field it was found by, its life policies with
    /// riders and claims, and its other policies. Dates are text.
    /// </summary>
    public class GWCustomer
    {
        public string searchtype { get; set; }
        public string searchvalue { get; set; }
        public string cus_id { get; set; }
        public string thaiid { get; set; }
        public string thfirstname { get; set; }
        public string thlastname { get; set; }
        public List<GWLifePolicy> life { get; set; }
        public List<GWNonLifePolicy> nonlife { get; set; }
    }

    public class GWLifePolicy
    {
        public string pol_no { get; set; }
        public string plan_name { get; set; }
        public decimal sum_insured { get; set; }
        public string pol_start_date { get; set; }
        public string pol_end_date { get; set; }
        public List<GWRider> riders { get; set; }
        public List<GWClaim> claims { get; set; }
    }

    public class GWRider
    {
        public string type { get; set; }
        public string rider_code { get; set; }
        public decimal sum_insured { get; set; }
    }

    public class GWClaim
    {
        public string claim_no { get; set; }
        public string claim_date { get; set; }
        public decimal claim_amount { get; set; }
    }
}
