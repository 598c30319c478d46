/*
 * Declares one repository per loaded collection, each fixing a model type and the key fields that
 * CreateDataFromFileToUpdate uses to find a row again. The caller supplies the collection name.
 * The key is fixed by the class, so a diff file updates rows matching those fields and inserts the
 * rest.
 */
using QUALAREL_DL.Common;
using QUALAREL_DL.Models;
using QUALAREL_DL.Models.Life;

namespace QUALAREL_DL.Repository
{
    // The collections that the data files load, each with the key that a diff file updates by.
    public class LifePolicyRepo : BaseRepository<LifePolicy> { public LifePolicyRepo(string collectionName) : base(collectionName, "pol_no") { } }
    /// <summary>
    /// AH, CI, MC, MI, PA and TA policies have no extra columns and share the Policy model, so
    /// these classes differ only in name.
    /// </summary>
    public class AHPolicyRepo : BaseRepository<Policy> { public AHPolicyRepo(string collectionName) : base(collectionName, "pol_no") { } }
    public class CIPolicyRepo : BaseRepository<Policy> { public CIPolicyRepo(string collectionName) : base(collectionName, "pol_no") { } }
    /// <summary>
    /// FI and MV use subclasses, so their asset name, or plate number and province, are read from
    /// the CSV and stored.
    /// </summary>
    public class FIPolicyRepo : BaseRepository<FIPolicy> { public FIPolicyRepo(string collectionName) : base(collectionName, "pol_no") { } }
    public class MCPolicyRepo : BaseRepository<Policy> { public MCPolicyRepo(string collectionName) : base(collectionName, "pol_no") { } }
    public class MIPolicyRepo : BaseRepository<Policy> { public MIPolicyRepo(string collectionName) : base(collectionName, "pol_no") { } }
    public class MVPolicyRepo : BaseRepository<MVPolicy> { public MVPolicyRepo(string collectionName) : base(collectionName, "pol_no") { } }
    public class PAPolicyRepo : BaseRepository<Policy> { public PAPolicyRepo(string collectionName) : base(collectionName, "pol_no") { } }
    public class TAPolicyRepo : BaseRepository<Policy> { public TAPolicyRepo(string collectionName) : base(collectionName, "pol_no") { } }

    /// <summary>
    /// Rider rows are keyed by policy number and rider code together, since one policy can hold
    /// several riders. A diff row updates only the rider matching both values.
    /// </summary>
    public class AHRiderRepo : BaseRepository<Rider> { public AHRiderRepo(string collectionName) : base(collectionName, "pol_no", "rider_code") { } }
    public class CIRiderRepo : BaseRepository<Rider> { public CIRiderRepo(string collectionName) : base(collectionName, "pol_no", "rider_code") { } }
    public class MIRiderRepo : BaseRepository<Rider> { public MIRiderRepo(string collectionName) : base(collectionName, "pol_no", "rider_code") { } }
    public class PARiderRepo : BaseRepository<Rider> { public PARiderRepo(string collectionName) : base(collectionName, "pol_no", "rider_code") { } }

    /// <summary>
    /// Claims are keyed by claim_no alone; getLiClaim queries through LifeClaimRepo.
    /// </summary>
    public class LifeClaimRepo : BaseRepository<LifeClaim> { public LifeClaimRepo(string collectionName) : base(collectionName, "claim_no") { } }
    public class NonLifeClaimRepo : BaseRepository<Claim> { public NonLifeClaimRepo(string collectionName) : base(collectionName, "claim_no") { } }

    /// <summary>
    /// With no keys, an update filter would be empty and match any row, so this collection is
    /// reloaded whole, as Program.Start does after dropping it.
    /// </summary>
    public class ResponseCodeRepo : BaseRepository<ResponseModel> { public ResponseCodeRepo(string collectionName) : base(collectionName) { } }
}
