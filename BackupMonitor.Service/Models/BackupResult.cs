/*
 * Holds the outcome of one database backup: status, local zip path and size, start and finish
 * times, an error, and one PerFtpUploadResult per FTP upload.
 */
namespace BackupMonitor.Service.Models
{
    public sealed class BackupResult
    {
        public BackupJobStatus Status { get; set; }
        public string DatabaseName { get; set; } = string.Empty;
        public string? LocalZipPath { get; set; }
        public long? ZipSizeBytes { get; set; }

        public DateTime StartedUtc { get; set; }
        public DateTime FinishedUtc { get; set; }

        public string? Error { get; set; }

        public List<PerFtpUploadResult> Uploads { get; set; } = new();

        /// <summary>
        /// True when at least one upload succeeded; an empty Uploads list gives false.
        /// </summary>
        public bool UploadedAny => Uploads.Any(u => u.Success);
    }

    public sealed class PerFtpUploadResult
    {
        public int FtpId { get; set; }
        public string? ServerName { get; set; }
        public bool Success { get; set; }
        public string? Error { get; set; }

        public string? RemotePath { get; set; }
    }
}
