using System;

namespace QUALAREL_DL.Models
{
    /// <summary>
    /// A non-life policy row (T_Policy_AH, CI, MC, MI, PA, TA); life policies extend it.
    /// </summary>
    public class Policy
    {
        public string pol_no { get; set; }
        public string cus_id { get; set; }
        public string plan_name { get; set; }
        public decimal sum_insured { get; set; }
        public DateTime pol_start_date { get; set; }
        public DateTime pol_end_date { get; set; }
    }

    public class MVPolicy : Policy
    {
        public string plateno { get; set; }
        public string province { get; set; }
    }

    public class FIPolicy : Policy
    {
        public string assetname { get; set; }
    }

    /// <summary>
    /// A claim row of T_Claim_NonLife; life claims extend it.
    /// </summary>
    public class Claim
    {
        public string claim_no { get; set; }
        public string pol_no { get; set; }
        public DateTime claim_date { get; set; }
        public decimal claim_amount { get; set; }
    }
}
