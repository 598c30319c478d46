namespace QUALAREL_DL.Models
{
    /// <summary>
    /// The look-up's search fields; the occurrence dates are dd/MM/yyyy in the Buddhist era.
    /// </summary>
    public class AccidentInput
    {
        public string thaiid { get; set; }
        public string thfirstname { get; set; }
        public string thlastname { get; set; }
        public string plateno { get; set; }
        public string province { get; set; }
        public string assetname { get; set; }
        public string occurrencedatestart { get; set; }
        public string occurrencedateend { get; set; }
    }

    /// <summary>
    /// A row of the ResponseCode collection, and the look-up's answer.
    /// </summary>
    public class ResponseModel
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
        [CsvHelper.Configuration.Attributes.Ignore]
        public string Data { get; set; }
    }

    /// <summary>
    /// A data file named type_option_yyyyMMdd.csv, and its path in the in-progress folder.
    /// </summary>
    public class FileObject
    {
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string FileOption { get; set; }
        public string FileInProgressPath { get; set; }
    }
}
