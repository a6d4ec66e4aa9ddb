/*
 * Reads, updates, adds and deletes configuration rows through AppDbContext, and after each
 * successful write reloads the full ordered list into the shared Globalne.Configurations so other
 * code sees the change. Failures are not thrown to callers: they are logged with the static
 * Serilog Log and turned into an empty ConfigurationModel or false. Deletion also removes the
 * configuration's backups and their history, time and FTP rows inside one transaction, so nothing
 * is left half deleted.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace BackupMonitor.Service.Services
{
    public class ConfigurationService : IConfigurationService
    {
        private readonly AppDbContext _dbContext;
        public ConfigurationService(AppDbContext dbContext, ILogger<ConfigurationService> logger)
        {
            _dbContext = dbContext;
        }
        /// <summary>
        /// Results are ordered by Id. An error yields the shared list last loaded (empty when there
        /// is none), so callers never receive null and a refresh that fails keeps the monitored
        /// configurations.
        /// </summary>
        public async Task<List<ConfigurationModel>> GetConfigurations()
        {
            try
            {
                return await _dbContext.Configurations.OrderBy(c => c.Id).ToListAsync();
            }
            catch (Exception ex)
            {
                Log.Error("CongigurationService - GetConfigurations, greška pri dobijanju konfiguracija: {Message}", ex.Message);
                return Globalne.Configurations ?? new List<ConfigurationModel>();
            }
        }
        public async Task<ConfigurationModel> UpdateConfigurations(ConfigurationModel configuration)
        {
            try
            {
                // FindAsync looks up by primary key and returns an already tracked entity without
                // querying when the context holds one.
                var existingConfig = await _dbContext.Configurations.FindAsync(configuration.Id);

                if (existingConfig == null)
                {
                    Log.Information("CongigurationService - UpdateConfigurations, greška: Nema konfiguracije");
                    return new ConfigurationModel();
                }

                // Only these nine fields are copied onto the tracked entity, so Id and any other
                // properties keep their stored values and SaveChangesAsync writes only what
                // changed.
                existingConfig.Label = configuration.Label;
                existingConfig.ClientKey = configuration.ClientKey;
                existingConfig.IsActive = configuration.IsActive;
                existingConfig.HotelierClientFolder = configuration.HotelierClientFolder;
                existingConfig.HotelierDatabase = configuration.HotelierDatabase;
                existingConfig.BackupFolder = configuration.BackupFolder;
                existingConfig.IsHost = configuration.IsHost;
                existingConfig.HostPort = configuration.HostPort;
                existingConfig.HotelierServerFolder = configuration.HotelierServerFolder;

                await _dbContext.SaveChangesAsync();
                // The shared list is reloaded only after a successful save; if the reload fails,
                // GetConfigurations hands back the previous list, so the global is never set to
                // null.
                Globalne.Configurations = GetConfigurations().Result;

                return existingConfig;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CongigurationService - UpdateConfigurations, konfiguracija: {ConfigId}, greška: {ExMessage}", configuration.Id, ex.Message);
                return new ConfigurationModel();
            }
        }
        public async Task<ConfigurationModel> AddConnection(ConfigurationModel configuration)
        {
            try
            {
                if (_dbContext.Configurations == null)
                {
                    Log.Warning("CongigurationService - AddConnection, greška: DbSet Configurations je null");
                    return new ConfigurationModel();
                }

                if (configuration == null)
                {
                    Log.Warning("CongigurationService - AddConnection, greška: Prazna konfiguracija");
                    return new ConfigurationModel();
                }

                // Trimming happens before the duplicate check, so "Main " and "Main" count as the
                // same label.
                configuration.Label = configuration.Label?.Trim();

                // A null or Guid.Empty key is replaced with a fresh Guid, so the key clause of the
                // duplicate check below then only matches if that new key already exists.
                if (configuration.ClientKey == null || configuration.ClientKey == Guid.Empty)
                {
                    configuration.ClientKey = Guid.NewGuid();
                }

                // A row counts as a duplicate when either its Label or its ClientKey matches; a
                // null Label skips the label test, so only the key is compared.
                bool exists = await _dbContext.Configurations
                    .AnyAsync(c =>
                        (configuration.Label != null && c.Label == configuration.Label) ||
                        (configuration.ClientKey != null && c.ClientKey == configuration.ClientKey));

                if (exists)
                {
                    Log.Warning("CongigurationService - AddConnection, greška: Konfiguracija sa istim Label ili ClientKey već postoji");
                    return new ConfigurationModel();
                }

                // The row is added only after both checks pass, so a rejected input leaves the
                // database and the shared list untouched.
                await _dbContext.Configurations.AddAsync(configuration);
                await _dbContext.SaveChangesAsync();
                Globalne.Configurations = this.GetConfigurations().Result;

                Log.Information("CongigurationService - AddConnection, uspešno dodata konfiguracija: {Label}", configuration.Label);

                // The caller's own instance is returned, now carrying the trimmed Label and any
                // generated ClientKey.
                return configuration;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "CongigurationService - AddConnection, greška: {ExMessage}", ex.Message);
                return new ConfigurationModel();
            }
        }

        public async Task<bool> DeleteConfigurationAsync(int configurationId)
        {
            // Configuration 1 can never be deleted; the method returns false before touching the
            // database.
            if (configurationId == 1)
            {
                Log.Warning("ConfigurationService - DeleteConfigurationAsync: pokušaj brisanja zaštićene konfiguracije Id=1");
                return false;
            }

            if (_dbContext.Configurations == null) return false;

            // Every removal below is saved in one transaction, so either the configuration and all
            // its dependent rows go, or none do.
            using var tx = await _dbContext.Database.BeginTransactionAsync();
            try
            {
                var config = await _dbContext.Configurations.FirstOrDefaultAsync(c => c.Id == configurationId);
                // Returning here disposes the transaction without a commit, and no rows have been
                // changed yet.
                if (config == null) return false;

                // The backup Ids are loaded once so each dependent table can be filtered with a
                // single Contains query against the same set.
                var backupIds = await _dbContext.Backups
                    .Where(b => b.ConfigurationID == configurationId)
                    .Select(b => b.Id)
                    .ToListAsync();

                // With no backups there are no dependent rows, so only the configuration itself is
                // removed. The RemoveRange calls only mark entities; nothing is sent until
                // SaveChangesAsync.
                if (backupIds.Count > 0)
                {
                    var histories = await _dbContext.BackupHistories
                        .Where(h => backupIds.Contains(h.BackupModelId)).ToListAsync();
                    if (histories.Count > 0)
                        _dbContext.BackupHistories.RemoveRange(histories);

                    var times = await _dbContext.BackupTimes
                        .Where(t => backupIds.Contains(t.BackupId)).ToListAsync();
                    if (times.Count > 0)
                        _dbContext.BackupTimes.RemoveRange(times);

                    var ftps = await _dbContext.BackupFtps
                        .Where(f => backupIds.Contains(f.BackupId)).ToListAsync();
                    if (ftps.Count > 0)
                        _dbContext.BackupFtps.RemoveRange(ftps);

                    var backups = await _dbContext.Backups
                        .Where(b => backupIds.Contains(b.Id)).ToListAsync();
                    if (backups.Count > 0)
                        _dbContext.Backups.RemoveRange(backups);
                }

                _dbContext.Configurations.Remove(config);
                await _dbContext.SaveChangesAsync();
                await tx.CommitAsync();

                // The shared list is refreshed only after the commit, so it never shows a deletion
                // that could still be rolled back.
                Globalne.Configurations = await GetConfigurations();

                Log.Information("ConfigurationService - DeleteConfigurationAsync: obrisana konfiguracija {Id}", configurationId);
                return true;
            }
            catch (Exception ex)
            {
                // Any failure while loading, saving or committing rolls back the whole
                // transaction, leaving the configuration and its backups in place, and the caller
                // gets false.
                await tx.RollbackAsync();
                Log.Error(ex, "ConfigurationService - DeleteConfigurationAsync: greška pri brisanju konfiguracije {Id}", configurationId);
                return false;
            }
        }
    }
}
