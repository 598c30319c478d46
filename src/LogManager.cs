/*
 * Writes and reads log records through repository classes: error, activity, upload and
 * request/response records, each stored under the table name passed to its repository. Activity,
 * Upload and Access are nested classes, each exposing one shared Instance held in a private Nested
 * holder class. Every write builds a record with a fresh GUID as LogID, creates a new repository
 * for that single insert and swallows any exception, so a logging failure never reaches the
 * caller. The read methods return lists sorted newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUALAREL_DL.Models;
using QUALAREL_DL.Repository;

namespace JALVALIN.Controller
{
    public class LogManager
    {

        /// <summary>
        /// With a private constructor, LogManager instances can only be created by code inside this
        /// class, including its nested classes.
        /// </summary>
        private LogManager()
        {

        }
        /// <summary>
        /// Stores one error record with the given code, detail and method name; no timestamp is set
        /// here.
        /// </summary>
        public void LogError(string eCode, string eDetail, string eMethod)
        {
            try
            {
                LogError db = new LogError();
                db.LogID = Guid.NewGuid().ToString();
                db.ErrorCode = eCode;
                db.ErrorDetail = eDetail;
                db.ErrorMethod = eMethod;

                var insertLogRepo = new LogErrorRepo("LogError");
                insertLogRepo.Create(db);
            }
            catch(Exception ex)
            {
                //ignore error when log requet & response
            }
        }
        public class Activity
        {
            /// <summary>
            /// Returns the instance held in Nested, which is created once on first read and shared
            /// by every caller of Instance.
            /// </summary>
            public static Activity Instance { get { return Nested.instance; } }

            public List<LogActivity> GetAll()
            {
                // Loads every activity record from the repository and sorts it by CreateDate in
                // memory, so the newest entry comes first.
                return new LogActivityRepo("LogActivity").Get().OrderByDescending(x=>x.CreateDate).ToList();
            }
            /// <summary>
            /// In this overload ProcessID is stored as an empty string. aIsMainProcess is a text
            /// flag; FileMonitor and ValidationManager pass "Y" or "N".
            /// </summary>
            public void Log(string aCode, string aDetail, string aStatus,string aIsMainProcess)
            {
                try
                {
                    LogActivity db = new LogActivity();
                    db.LogID = Guid.NewGuid().ToString();
                    db.ProcessID = "";
                    db.ActivityCode = aCode;
                    db.ActivityDetail = aDetail;
                    db.ActivityStatus = aStatus;
                    db.isMainProcess = aIsMainProcess;
                    // DateTime.Now already has Local kind, so ToLocalTime leaves the value
                    // unchanged.
                    db.CreateDate = DateTime.Now.ToLocalTime();

                    var insertLogRepo = new LogActivityRepo("LogActivity");
                    insertLogRepo.Create(db);
                }
                catch(Exception ex)
                {
                    //ignore error when log requet & response
                }

            }
            /// <summary>
            /// Same as the overload above, but it stores the given process ID, tying the record to
            /// one import run.
            /// </summary>
            public void Log(string aCode, string aDetail, string aStatus, string aIsMainProcess,string aProcessID)
            {
                try
                {
                    LogActivity db = new LogActivity();
                    db.LogID = Guid.NewGuid().ToString();
                    db.ProcessID = aProcessID;
                    db.ActivityCode = aCode;
                    db.ActivityDetail = aDetail;
                    db.ActivityStatus = aStatus;
                    db.isMainProcess = aIsMainProcess;
                    db.CreateDate = DateTime.Now.ToLocalTime();

                    var insertLogRepo = new LogActivityRepo("LogActivity");
                    insertLogRepo.Create(db);

                }
                catch (Exception ex)
                {
                    //ignore error when log requet & response
                }
            }


            /// <summary>
            /// The runtime initializes the holder's static field when Nested is first used, which
            /// is on the first Instance read; type initialization runs only once, even when several
            /// threads read Instance at the same time.
            /// </summary>
            private class Nested
            {
                internal static readonly LogManager.Activity instance = new LogManager.Activity();
            }
        }
        public class Upload
        {
            public static Upload Instance { get { return Nested.instance; } }

            public List<LogUploadData> GetAll()
            {
                return new LogUploadDataRepo("LogUploadData").Get().OrderByDescending(x => x.CreateDate).ToList();
            }
            
            /// <summary>
            /// uDataCount is stored as text exactly as given; FileMonitor's summary call passes an
            /// empty string for it.
            /// </summary>
            public void Log(string uType, string uResult, string uStatus, string uDataCount,string aProcessID)
            {

                try
                {
                    LogUploadData db = new LogUploadData();
                    db.LogID = Guid.NewGuid().ToString();
                    db.ProcessID = aProcessID;
                    db.UploadType = uType;
                    db.UploadResult = uResult;
                    db.UploadStatus = uStatus;
                    db.UploadDataCount = uDataCount;
                    db.CreateDate = DateTime.Now.ToLocalTime();

                    var insertLogRepo = new LogUploadDataRepo("LogUploadData");
                    insertLogRepo.Create(db);
                }
                catch (Exception ex)
                {
                    //ignore error when log requet & response
                }

            }

            private class Nested
            {
                internal static readonly LogManager.Upload instance = new LogManager.Upload();
            }
        }


        public class Access
        {
            public static Access Instance { get { return Nested.instance; } }

            /// <summary>
            /// The repository's Get does the date-range filtering; the result is then sorted so the
            /// latest RequestTime comes first.
            /// </summary>
            public List<LogRequestResponse> GetByrange(DateTime startDate, DateTime endDate)
            {


                return new LogRequestRepo("LogRequest").Get(startDate,endDate).OrderByDescending(x => x.RequestTime).ToList();
            }
            public void Log(LogRequestResponse obj)
            {

                try
                {
                    // Changes the caller's object in place: a Local time stays the same, while an
                    // Unspecified or UTC time is treated as UTC and shifted to local time. The
                    // caller sees the changed values afterwards.
                    obj.RequestTime = obj.RequestTime.ToLocalTime();
                    obj.ResponseTime = obj.ResponseTime.ToLocalTime();
                    var insertLogRepo = new LogRequestRepo("LogRequest");
                    insertLogRepo.Create(obj);
                }
                catch (Exception ex)
                {
                    //ignore error when log requet & response
                }
            }

            private class Nested
            {
                internal static readonly LogManager.Access instance = new LogManager.Access();
            }
        }
    }
}
