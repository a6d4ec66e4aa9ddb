namespace BackupMonitor.Service.Models
{
    /// <summary>
    /// The Status table; its lowest row holds the schema version.
    /// </summary>
    public class StatusSqliteModel
    {
        public int Id { get; set; }
        public int VerzijaBaze { get; set; }
    }

    public enum BackupJobStatus
    {
        Success,
        PartialSuccess,
        Failed
    }
}
