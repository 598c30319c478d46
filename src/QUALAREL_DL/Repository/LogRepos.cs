/*
 * Typed repositories for the log collections: each class ties one log model to BaseRepository and
 * passes its collection name through. LogRequestRepo also adds a query over a span of request
 * times.
 */
using System;
using System.Collections.Generic;
using QUALAREL_DL.Common;
using QUALAREL_DL.Models;

namespace QUALAREL_DL.Repository
{
    public class LogActivityRepo : BaseRepository<LogActivity> { public LogActivityRepo(string collectionName) : base(collectionName) { } }
    public class LogUploadDataRepo : BaseRepository<LogUploadData> { public LogUploadDataRepo(string collectionName) : base(collectionName) { } }
    public class LogErrorRepo : BaseRepository<LogError> { public LogErrorRepo(string collectionName) : base(collectionName) { } }

    public class LogRequestRepo : BaseRepository<LogRequestResponse>
    {
        public LogRequestRepo(string collectionName) : base(collectionName) { }

        /// <summary>
        /// The rows whose RequestTime lies from startDate to endDate, both included.
        /// </summary>
        public List<LogRequestResponse> Get(DateTime startDate, DateTime endDate)
        {
            // If startDate is later than endDate, no row can pass both tests, so the list is
            // empty.
            return this.Get(x => x.RequestTime >= startDate && x.RequestTime <= endDate);
        }
    }
}
