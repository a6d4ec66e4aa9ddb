/*
 * One time-of-day entry, without a date, belonging to the backup identified by BackupId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BackupMonitor.Data.Models
{
    public class BackupTimeModel
    {
        public int Id { get; set; }
        public TimeOnly Time { get; set; }
        public int BackupId { get; set; }
    }
}
