/*
 * Stored event about a backup, mapped to the BackupNotifications table, with event type, optional
 * database, phase, success flag, file size and error, plus the raw payload JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BackupMonitor.Data.Models
{
    [Table("BackupNotifications")]
    public class BackupNotification
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        public Guid? ClientKey { get; set; }
        [MaxLength(100)] public string? ClientLabel { get; set; }
        public int? ConfigurationId { get; set; } = null;
        public int? BackupModelId { get; set; } = null;
        [MaxLength(50)]  public string EventType { get; set; } = string.Empty;
        [MaxLength(128)] public string? Database { get; set; }
        [MaxLength(64)]  public string? Phase { get; set; }
        public bool? Success { get; set; }
        public long? Filesize { get; set; }
        [MaxLength(1024)] public string? Error { get; set; }
        /// <summary>
        /// The length attribute caps the payload at 8000 characters.
        /// </summary>
        [MaxLength(8000)]
        public string PayloadJson { get; set; } = string.Empty;

        /// <summary>
        /// ReceivedUtc and CreatedUtc both default to the UTC construction time and differ only if
        /// one is assigned.
        /// </summary>
        public DateTime ReceivedUtc { get; set; } = DateTime.UtcNow;

        public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// NotMapped keeps this flag out of the table, so it is never stored and reads back as
        /// false on every load.
        /// </summary>
        [NotMapped]
        public bool __showPayload { get; set; } = false;
    }
}
