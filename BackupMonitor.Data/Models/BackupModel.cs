/*
 * Backup settings tied to a configuration by ConfigurationID, holding their run times as
 * BackupTimeModel rows and their FTP targets as BackupFtpModel join rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BackupMonitor.Data.Models
{
    public class BackupModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int ConfigurationID { get; set; }
        public string? Label { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Set to null! rather than an empty list, so the list must be loaded or assigned before
        /// use; Ftps, by contrast, is declared nullable.
        /// </summary>
        public List<BackupTimeModel> Times { get; set; } = null!;
        public bool KoristiFtp { get; set; }
        public List<BackupFtpModel>? Ftps { get; set; }
        /// <summary>
        /// BrojKopija, BrojKopijaEnu and BrojKopijaBo all default to 10 when not set.
        /// </summary>
        public int BrojKopija { get; set; } = 10;
        public string RemoteFolder { get; set; } = "/Plaćeni bekap/";
        public bool DodajEnu { get; set; }
        public string? EnuPutanja { get; set; }
        public int BrojKopijaEnu { get; set; } = 10;
        public bool DodajBo { get; set; }
        public string? BoPutanja { get; set; }
        public int BrojKopijaBo { get; set; } = 10;
    }
}
