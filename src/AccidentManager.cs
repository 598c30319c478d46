/*
 * Looks up a person's accident-related insurance policies and turns them into a coded response.
 * GetAccidentPolicy checks that at least one search field is usable and fetches matching
 * customers. It narrows life claims to the occurrence date range when both dates parse, then
 * passes the list to ValidateOutPut. ValidateOutPut drops policies that ended more than a year ago
 * and chooses a success or not-found code. The failure paths in GetAccidentPolicy return a
 * ResponseModel from the shared response-code cache, and the single lazily created instance is
 * reached through Instance.
 */
using QUALAREL_DL;
using QUALAREL_DL.GWModels.Life;
using QUALAREL_DL.GWModels.NonLife;
using QUALAREL_DL.Models;
using QUALAREL_DL.Models.Life;
using QUALAREL_DL.Repository;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace JALVALIN.Controller
{
    public class AccidentManager
    {
        /// <summary>
        /// Private, so the only instance is the one created in Nested.
        /// </summary>
        private AccidentManager()
        {
        }

        public static AccidentManager Instance
        {
            get
            {
                return Nested.instance;
            }
        }

        /// <summary>
        /// Returns 400 when no search field is usable, 433 for a Thai ID that fails the check, and
        /// 404 when the repository returns null. Any exception gives 500, including one raised
        /// while filtering policies or looking up a code.
        /// </summary>
        public ResponseModel GetAccidentPolicy(AccidentInput obj)
        {
            try
            {
                int code = 0;
                string type = string.Empty;

                if (this.ValidateInput(obj, out code, out type))
                {
                    CustomerRepo repo = new CustomerRepo("V_Customer_Policy");

                    var bufferObj = repo.GetAccident(obj);
                    if (bufferObj != null)
                    {
                        DateTime sDate = DateTime.Now;
                        DateTime eDate = DateTime.Now;

                        // The th-TH culture reads years in the Thai Buddhist era, 543 ahead of the
                        // Gregorian year, so an input year of 2567 becomes 2024. Start and end are
                        // padded with times so the range covers the whole first and last day.
                        bool st = DateTime.TryParseExact(obj.occurrencedatestart + " 00:00:00", "dd/MM/yyyy HH:mm:ss", new CultureInfo("th-TH"), DateTimeStyles.AssumeLocal, out sDate);
                        bool et = DateTime.TryParseExact(obj.occurrencedateend + " 23:59:59", "dd/MM/yyyy HH:mm:ss", new CultureInfo("th-TH"), DateTimeStyles.AssumeLocal, out eDate);

                        // If either date is missing or malformed, claim narrowing is skipped and
                        // the customers go on without date filtering.
                        if (st && et)
                        {
                            bufferObj = repo.getLiClaim(bufferObj, sDate, eDate);
                        }

                        return this.ValidateOutPut(obj, bufferObj, type);
                    }
                    else
                    {
                        return CacheManager.ResponseCode.Instance.GetByCode(404);
                    }
                }

                return CacheManager.ResponseCode.Instance.GetByCode(code);
            }
            catch (Exception)
            {
                return CacheManager.ResponseCode.Instance.GetByCode(500);
            }
        }

        /// <summary>
        /// Each non-empty field overwrites type, so the last match wins: with both thaiid and
        /// assetname set, type ends as assetname. A plate number counts only together with a
        /// province. An invalid Thai ID stops at once with 433 even when other fields are filled.
        /// With no usable field the result is false and code stays 400.
        /// </summary>
        private bool ValidateInput(AccidentInput obj, out int code, out string type)
        {
            bool flag = false;
            type = "";
            code = 400;
            if (!string.IsNullOrEmpty(obj.thaiid))
            {
                if (!QUALAREL_CONF.Utility.IsValidCheckPersonID(obj.thaiid))
                {
                    code = 433;
                    return false;
                }

                type = "thaiid";
                flag = true;
            }

            if (!string.IsNullOrEmpty(obj.thfirstname))
            {
                type = "thfirstname";
                flag = true;
            }

            if (!string.IsNullOrEmpty(obj.thlastname))
            {
                type = "thlastname";
                flag = true;
            }

            if (!string.IsNullOrEmpty(obj.plateno) && !string.IsNullOrEmpty(obj.province))
            {
                type = "plateno";
                flag = true;
            }

            if (!string.IsNullOrEmpty(obj.assetname))
            {
                type = "assetname";
                flag = true;
            }

            return flag;
        }

        private ResponseModel ValidateOutPut(AccidentInput obj, List<Customer> bufferObj, string type)
        {
            ResponseModel model = new ResponseModel();
            List<Customer> obj2 = new List<Customer>();

            if (obj2 != null || obj2.Count > 0)
            {
                foreach (Customer data in bufferObj)
                {
                    Customer c = data.ToType(obj, type);
                    // Keeps policies whose end date falls after the moment one year before now: a
                    // policy that ended 13 months ago is dropped, and one that ended 11 months ago
                    // is kept. The same cutoff is applied to each of the nine policy groups.
                    c.policy_ah = data.policy_ah.Where(x => x.pol_end_date > DateTime.Now.AddYears(-1)).ToList();
                    c.policy_ci = data.policy_ci.Where(x => x.pol_end_date > DateTime.Now.AddYears(-1)).ToList();
                    c.policy_fi = data.policy_fi.Where(x => x.pol_end_date > DateTime.Now.AddYears(-1)).ToList();
                    c.policy_li = data.policy_li.Where(x => x.pol_end_date > DateTime.Now.AddYears(-1)).ToList();
                    c.policy_mc = data.policy_mc.Where(x => x.pol_end_date > DateTime.Now.AddYears(-1)).ToList();
                    c.policy_mi = data.policy_mi.Where(x => x.pol_end_date > DateTime.Now.AddYears(-1)).ToList();
                    c.policy_mv = data.policy_mv.Where(x => x.pol_end_date > DateTime.Now.AddYears(-1)).ToList();
                    c.policy_pa = data.policy_pa.Where(x => x.pol_end_date > DateTime.Now.AddYears(-1)).ToList();
                    c.policy_ta = data.policy_ta.Where(x => x.pol_end_date > DateTime.Now.AddYears(-1)).ToList();

                    // A customer with no policy left in any of the nine groups is left out of the
                    // answer.
                    if (c.policy_ah.Count + c.policy_ci.Count + c.policy_fi.Count + c.policy_li.Count + c.policy_mc.Count
                            + c.policy_mi.Count + c.policy_mv.Count + c.policy_pa.Count + c.policy_ta.Count > 0)
                    {
                        obj2.Add(c);
                    }
                }

                // The not-found code follows the first filled field in the order Thai ID, name,
                // plate with province, asset name. This order can differ from the type chosen in
                // ValidateInput, where the last filled field wins.
                if (obj2.Count == 0)
                {
                    if (!string.IsNullOrEmpty(obj.thaiid))
                    {
                        return CacheManager.ResponseCode.Instance.GetByCode(434);
                    }
                    else if (!string.IsNullOrEmpty(obj.thfirstname) || !string.IsNullOrEmpty(obj.thlastname))
                    {
                        return CacheManager.ResponseCode.Instance.GetByCode(438);
                    }
                    else if (!string.IsNullOrEmpty(obj.plateno) && !string.IsNullOrEmpty(obj.province))
                    {
                        return CacheManager.ResponseCode.Instance.GetByCode(439);
                    }
                    else if (!string.IsNullOrEmpty(obj.assetname))
                    {
                        return CacheManager.ResponseCode.Instance.GetByCode(440);
                    }
                }
                else
                {
                    model.Code = 200;
                    // Data carries the customers as a JSON string, not as an object.
                    model.Data = Newtonsoft.Json.JsonConvert.SerializeObject(Customer.ToOutput(obj2, ""));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(obj.thaiid))
                {
                    return CacheManager.ResponseCode.Instance.GetByCode(434);
                }
                else if (!string.IsNullOrEmpty(obj.thfirstname) || !string.IsNullOrEmpty(obj.thlastname))
                {
                    return CacheManager.ResponseCode.Instance.GetByCode(438);
                }
                else if (!string.IsNullOrEmpty(obj.plateno) && !string.IsNullOrEmpty(obj.province))
                {
                    return CacheManager.ResponseCode.Instance.GetByCode(439);
                }
                else if (!string.IsNullOrEmpty(obj.assetname))
                {
                    return CacheManager.ResponseCode.Instance.GetByCode(440);
                }
            }

            return model;
        }

        /// <summary>
        /// The explicit static constructor keeps the runtime from creating the instance before
        /// Nested is first used, so creation waits for the first read of Instance.
        /// </summary>
        private class Nested
        {
            static Nested()
            {
            }

            internal static readonly AccidentManager instance = new AccidentManager();
        }
    }
}
