/*
 * Record of one backup run for one database, with status text, UTC start and finish times, and an
 * optional zip path, size and error, under an identity-generated long key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BackupMonitor.Data.Models
{
    public class BackupHistoryModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public int BackupModelId { get; set; }

        [MaxLength(128)]
        public string DatabaseName { get; set; } = string.Empty;

        [MaxLength(32)]
        public string Status { get; set; } = string.Empty;

        public DateTime StartedUtc { get; set; }
        public DateTime FinishedUtc { get; set; }

        [MaxLength(512)]
        public string? LocalZipPath { get; set; }

        public long? SizeBytes { get; set; }

        /// <summary>
        /// Free-form JSON text; unlike the other strings here it has no length attribute.
        /// </summary>
        public string? UploadSummaryJson { get; set; }

        [MaxLength(1024)]
        public string? Error { get; set; }

        /// <summary>
        /// Defaults to the UTC time the object is constructed, not the time it is saved.
        /// </summary>
        public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;
    }
}
