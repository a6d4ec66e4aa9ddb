/*
 * Database login, port and gbak path that DumpAsync reads for .fdb backups; the password is kept
 * encrypted.
 */
namespace BackupMonitor.Data.Models
{
    public class OstaloModel
    {
        public int Id { get; set; }
        public string? DatabaseUsername { get; set; }
        public string? DatabasePassword { get; set; }
        public int DatabasePort { get; set; }
        public string? GbakPath { get; set; }
    }
}
