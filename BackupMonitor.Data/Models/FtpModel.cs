namespace BackupMonitor.Data.Models
{
    public class FtpModel
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public int Port { get; set; }
        public string Username { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        /// <summary>
        /// Empty for plain FTP, "Explicit" or "Implicit" for FTPS, "SFTP" for SSH.
        /// </summary>
        public string? Encryption { get; set; }
        public bool EnableDelete { get; set; }
    }
}
