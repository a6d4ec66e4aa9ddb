/*
 * Flat data object carrying one client's reported values keyed by ClientId, with sizes as doubles,
 * version and hardware strings that default to empty, and integer counts.
 */
namespace BackupMonitor.Data.Requests
{
    public class ClientUpdateDto
    {
        public Guid ClientId { get; set; }
        public double VelicinaBaze { get; set; }
        public double VelicinaBekapa { get; set; }
        public bool IsHosted { get; set; }
        public double VelicinaDiska { get; set; } 
        public double SlobodanProstorDiska { get; set; } 
        public string HotelierVerzija { get; set; } = string.Empty;
        public string ClientVerzija { get; set; } = string.Empty;
        public string AgentVerzija { get; set; } = string.Empty;
        public int BrojSoba { get; set; }
        public string WindowsVerzija { get; set; } = string.Empty;
        public double RamUkupnoGB { get; set; } 
        public double RamSlobodnoGB { get; set; } 
        public string CpuModel { get; set; } = string.Empty;       
        public string StorageType { get; set; } = string.Empty;
        public int BrojNef { get; set; }
        /// <summary>
        /// This DateTime is not nullable, so an unset value arrives as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime NajstarijiNef { get; set; }
        /// <summary>
        /// Holds JSON as plain text and defaults to an empty string rather than null.
        /// </summary>
        public string JsonNef { get; set; } = string.Empty;
        public double VelicinaCDiska { get; set; }
        public double SlobodanProstorCDiska { get; set; }
        public string CStorageType { get; set; } = string.Empty;

        /// <summary>
        /// The four backup fields are nullable, so a report can omit them and null means the value
        /// was not supplied.
        /// </summary>
        public DateTime? LastBackupDate { get; set; }
        public DateTime? NextBackupDate { get; set; }
        public bool? BackupStatus { get; set; }
        public string? BackupStatusMessage { get; set; }
    }
}
