using System.Collections.Generic;

namespace QUALAREL_DL.Models.Life
{
    /// <summary>
    /// A row of T_Policy_LI; the rider lists come from V_Policy_LI_rider and claims from
    /// CustomerRepo.getLiClaim. List members are not CSV columns.
    /// </summary>
    public class LifePolicy : Policy
    {
        public List<Rider> rider_ah { get; set; }
        public List<Rider> rider_ci { get; set; }
        public List<Rider> rider_mi { get; set; }
        public List<Rider> rider_pa { get; set; }
        public List<LifeClaim> claims { get; set; }
    }

    public class Rider
    {
        public string pol_no { get; set; }
        public string rider_code { get; set; }
        public decimal sum_insured { get; set; }
    }

    public class LifeClaim : Claim
    {
    }
}
