/*
 * Join row pairing one BackupModel with one FtpModel through the FtpId and BackupId keys.
 */
namespace BackupMonitor.Data.Models
{
    public class BackupFtpModel
    {
        public int Id { get; set; }
        public int FtpId { get; set; }
        public int BackupId { get; set; }
        public BackupModel Backup { get; set; } = null!;
        public FtpModel Ftp { get; set; } = null!;
    }
}
