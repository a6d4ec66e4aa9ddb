/*
 * Defines the Entity Framework Core context that exposes the monitor's tables and builds their
 * model: configurations, FTP targets, users, the "Ostalo" rows, backups with their history, times
 * and FTP links, and status. Mapping comes from configuration classes found in this assembly, plus
 * a backup-to-times relationship and two history indexes declared here. The model also seeds one
 * admin user, one database-connection row and three FTP targets. Secrets in those rows pass
 * through the password hasher or the injected encryption service while the model is built, so that
 * service must be supplied whenever the context is constructed.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Data.Utils;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Models;
using Microsoft.EntityFrameworkCore;

namespace BackupMonitor.Service.Data
{
    public class AppDbContext : DbContext
    {
        /// <summary>
        /// Used only inside OnModelCreating, to encrypt the seeded passwords.
        /// </summary>
        IEncryptionService _encryptionService;
        public AppDbContext(DbContextOptions<AppDbContext> options, IEncryptionService encryptionService) : base(options)
        {
            _encryptionService = encryptionService;
        }

        public DbSet<ConfigurationModel> Configurations { get; set; }
        public DbSet<FtpModel> Ftps { get; set; }
        public DbSet<HubModel> Hubs { get; set; }
        public DbSet<MyUserModel> Users { get; set; }
        public DbSet<OstaloModel> Ostalo { get; set; }
        public DbSet<BackupModel> Backups { get; set; }
        public DbSet<BackupHistoryModel> BackupHistories { get; set; }
        public DbSet<BackupTimeModel> BackupTimes { get; set; }
        public DbSet<BackupFtpModel> BackupFtps { get; set; }
        public DbSet<StatusSqliteModel> Status { get; set; }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Assembly-scanned configurations are applied first, and the explicit calls below then
            // add to them for the same entities.
            modelBuilder.ApplyConfigurationsFromAssembly(typeof(AppDbContext).Assembly);
            
            // Each backup has many time rows linked by BackupId. Because WithOne() takes no
            // argument, a time row has no navigation back to its backup.
            modelBuilder.Entity<BackupModel>()
                .HasMany(b => b.Times)
                .WithOne()
                .HasForeignKey(t => t.BackupId);

            // Indexi
            modelBuilder.Entity<BackupHistoryModel>()
                .HasIndex(h => h.BackupModelId);
            // Together with the BackupModelId index above, this supports looking up history per
            // backup and by finish time.
            modelBuilder.Entity<BackupHistoryModel>()
                .HasIndex(h => h.FinishedUtc);

            // Seed rows passed to HasData carry fixed primary keys (Id = 1 here) so migrations can
            // track their inserts and later changes.
            modelBuilder.Entity<MyUserModel>().HasData(new MyUserModel
            {
                Id = 1,
                Username = "admin",
                Password = new PasswordHasher().Hash("<ADMIN_PASSWORD>"),
                Role = "Admin"
            });

            // This password is encrypted rather than hashed, so the stored value can be decrypted
            // again; the user password above goes through the one-way hasher.
            modelBuilder.Entity<OstaloModel>().HasData(new OstaloModel
            {
                Id = 1,
                DatabaseUsername = "SYSDBA",
                DatabasePassword = _encryptionService.Encrypt("masterkey"),
                DatabasePort = 3050
            });

            // Three FTP targets are seeded with Ids 1 to 3. Each has EnableDelete set to false,
            // and each password is stored encrypted.
            modelBuilder.Entity<FtpModel>().HasData(new[] {
                new FtpModel
                {
                    Id = 1,
                    Name = "Primary FTP",
                    Address = "ftp.primary-storage.example",
                    Port = 53556,
                    Username = "ftp-user",
                    Password = _encryptionService.Encrypt("<FTP_PASSWORD>"),
                    Encryption = "Explicit",
                    EnableDelete = false
                },
                new FtpModel
                {
                    Id = 2,
                    Name = "StorageBox.de",
                    Address = "storagebox.example",
                    Port = 22,
                    Username = "storage-user",
                    Password = _encryptionService.Encrypt("<SFTP_PASSWORD>"),
                    Encryption = "SFTP",
                    EnableDelete = false
                },
                new FtpModel
                {
                    Id = 3,
                    Name = "Backup Monitor",
                    Address = "backupmonitor.example",
                    Port = 53556,
                    Username = "client",
                    Password = _encryptionService.Encrypt("<ADMIN_PASSWORD>"),
                    Encryption = "Explicit",
                    EnableDelete = false
                }
            });

            base.OnModelCreating(modelBuilder);

        }
    }
}
