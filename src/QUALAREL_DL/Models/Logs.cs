/*
 * Plain records of process logs: activity steps, upload results, errors, and request and response
 * times. They hold only text fields and DateTime stamps, with no behaviour.
 */
using System;

namespace QUALAREL_DL.Models
{
    public class LogActivity
    {
        public string LogID { get; set; }
        public string ProcessID { get; set; }
        public string ActivityCode { get; set; }
        public string ActivityDetail { get; set; }
        public string ActivityStatus { get; set; }
        /// <summary>
        /// isMainProcess is text, not a bool, so it is kept as whatever string the writer supplies.
        /// </summary>
        public string isMainProcess { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class LogUploadData
    {
        public string LogID { get; set; }
        public string ProcessID { get; set; }
        public string UploadType { get; set; }
        public string UploadResult { get; set; }
        public string UploadStatus { get; set; }
        /// <summary>
        /// UploadDataCount is likewise text rather than a number, so counts must be converted
        /// before they are stored.
        /// </summary>
        public string UploadDataCount { get; set; }
        public DateTime CreateDate { get; set; }
    }

    public class LogError
    {
        public string LogID { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDetail { get; set; }
        public string ErrorMethod { get; set; }
    }

    public class LogRequestResponse
    {
        public DateTime RequestTime { get; set; }
        public DateTime ResponseTime { get; set; }
    }
}
