namespace QUALAREL_DL.GWModels.NonLife
{
    /// <summary>
    /// A non-life policy of the look-up's answer; type is AH, CI, FI, MC, MI, MV, PA or TA.
    /// </summary>
    public class GWNonLifePolicy
    {
        public string type { get; set; }
        public string pol_no { get; set; }
        public string plan_name { get; set; }
        public decimal sum_insured { get; set; }
        public string pol_start_date { get; set; }
        public string pol_end_date { get; set; }
        public string plateno { get; set; }
        public string province { get; set; }
        public string assetname { get; set; }
    }
}
