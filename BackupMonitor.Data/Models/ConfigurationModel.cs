/*
 * Settings of one monitored installation; BackupScheduler reads its database path and backup
 * folder for every run of a plan linked to it.
 */
namespace BackupMonitor.Data.Models
{
    public class ConfigurationModel
    {
        public int Id { get; set; }
        public string? Label { get; set; }
        public Guid? ClientKey { get; set; }
        public bool IsActive { get; set; }
        public bool IsHost { get; set; }
        public string? HostPort { get; set; }
        public string? HotelierDatabase { get; set; }
        public string? HotelierClientFolder { get; set; }
        public string? HotelierServerFolder { get; set; }
        /// <summary>
        /// Must be set before a run: dumps, zips and pruning all use it, and a null folder makes
        /// the dump step throw, so the run is recorded as Failed.
        /// </summary>
        public string? BackupFolder { get; set; }
    }
}
