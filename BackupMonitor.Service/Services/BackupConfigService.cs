/*
 * Stores and maintains one backup setup per configuration through an Entity Framework Core
 * context, and each setup owns a set of scheduled times and a set of FTP links. Create and update
 * both run Normalize on the incoming model before writing, so labels, remote folders, time lists
 * and copy counts are reshaped the same way on both paths. Create inserts the parent first to get
 * its generated Id and then inserts the children. Update compares the stored children with the
 * incoming ones, and delete removes the children and the matching history rows together with the
 * parent in one save.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace BackupMonitor.Service.Services
{
    public class BackupConfigService : IBackupConfigService
    {
        /// <summary>
        /// Every query and save in the class goes through this context, so entities tracked during
        /// one call stay attached for later calls on the same instance.
        /// </summary>
        private readonly AppDbContext _db;

        public BackupConfigService(AppDbContext db)
        {
            _db = db;
        }

        /// <summary>
        /// Returns the first backup whose ConfigurationID matches, with times and FTP links loaded,
        /// or null when there is none; create and update refuse to add a second backup for a
        /// configuration.
        /// </summary>
        public async Task<BackupModel?> GetBackupForConfigurationAsync(int configurationId)
        {
            return await _db.Backups
                .Include(b => b.Times)
                .Include(b => b.Ftps)
                .Where(b => b.ConfigurationID == configurationId)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Rejects a model with a non-zero Id, and one whose ConfigurationID already has a backup;
        /// the lookup uses AsNoTracking so the found row is not attached before the new one is
        /// added.
        /// </summary>
        public async Task<BackupModel> CreateAsync(BackupModel model)
        {
            if (model.Id != 0)
            {
                throw new InvalidOperationException("Za kreiranje Id mora biti 0.");
            }

            var existing = await _db.Backups
                .AsNoTracking()
                .FirstOrDefaultAsync(b => b.ConfigurationID == model.ConfigurationID);

            if (existing is not null)
            {
                throw new InvalidOperationException("Backup konfiguracija već postoji za ovu konfiguraciju.");
            }

            Normalize(model);

            // Children are copied out and the model's collections replaced with empty lists before
            // Add, so the first save inserts only the parent row; when KoristiFtp is false
            // Normalize has already cleared Ftps, so ftps is empty here.
            var times = (model.Times ?? new List<BackupTimeModel>()).ToList();
            var ftps = (model.Ftps ?? new List<BackupFtpModel>()).ToList();

            // Keeps the first entry per Time value, e.g. 02:00, 02:00, 14:00 becomes 02:00 and
            // 14:00.
            times = times
                .GroupBy(t => t.Time)
                .Select(g => g.First())
                .ToList();

            model.Times = new List<BackupTimeModel>();
            model.Ftps = new List<BackupFtpModel>();

            _db.Backups.Add(model);
            // This first save assigns the database-generated Id that the children need as their
            // BackupId.
            await _db.SaveChangesAsync();

            if (times.Count > 0)
            {
                foreach (var t in times)
                {
                    // Resetting Id to 0 makes each child insert as a new row even if the caller
                    // sent an Id.
                    t.Id = 0;
                    t.BackupId = model.Id;
                }

                _db.AddRange(times);
            }

            // FTP links are inserted only when KoristiFtp is true and at least one was supplied.
            if (model.KoristiFtp && ftps.Count > 0)
            {
                foreach (var f in ftps)
                {
                    f.Id = 0;
                    f.BackupId = model.Id;
                }

                _db.AddRange(ftps);
            }

            await _db.SaveChangesAsync();

            // Loads both collections from the database so the returned model carries the inserted
            // children with their generated Ids.
            await _db.Entry(model).Collection(b => b.Times).LoadAsync();
            await _db.Entry(model).Collection(b => b.Ftps).LoadAsync();

            return model;
        }

        /// <summary>
        /// Requires a non-zero Id that exists, otherwise throws; it loads the stored row with its
        /// children and copies scalar fields onto it instead of attaching the incoming model.
        /// </summary>
        public async Task<BackupModel> UpdateAsync(BackupModel model)
        {
            if (model.Id == 0)
            {
                throw new InvalidOperationException("Ne postoji Id za update.");
            }

            var dbEntity = await _db.Backups
                .Include(b => b.Times)
                .Include(b => b.Ftps)
                .FirstOrDefaultAsync(b => b.Id == model.Id);

            if (dbEntity is null)
            {
                throw new KeyNotFoundException("Backup konfiguracija nije pronađena.");
            }

            // ConfigurationID may change only if no other backup already uses the target value.
            if (dbEntity.ConfigurationID != model.ConfigurationID)
            {
                var exists = await _db.Backups.AnyAsync(b => b.ConfigurationID == model.ConfigurationID && b.Id != model.Id);

                if (exists)
                {
                    throw new InvalidOperationException("Već postoji backup za ciljnu konfiguraciju.");
                }
            }

            Normalize(model);

            dbEntity.ConfigurationID = model.ConfigurationID;
            dbEntity.Label = model.Label;
            dbEntity.Enabled = model.Enabled;
            dbEntity.BrojKopija = model.BrojKopija;
            dbEntity.KoristiFtp = model.KoristiFtp;
            dbEntity.RemoteFolder = model.RemoteFolder;
            dbEntity.DodajEnu = model.DodajEnu;
            dbEntity.EnuPutanja = model.EnuPutanja;
            dbEntity.BrojKopijaEnu = model.BrojKopijaEnu;
            dbEntity.DodajBo = model.DodajBo;
            dbEntity.BoPutanja = model.BoPutanja;
            dbEntity.BrojKopijaBo = model.BrojKopijaBo;

            // Times are matched by value, not by Id: stored times missing from the new list are
            // removed, and values not yet stored are added as new rows, so a time present in both
            // keeps its existing row.
            var newTimes = (model.Times ?? new List<BackupTimeModel>())
                .GroupBy(t => t.Time)
                .Select(g => g.First())
                .ToList();

            var toRemoveTimes = dbEntity.Times?
                .Where(et => !newTimes.Any(nt => nt.Time == et.Time))
                .ToList() ?? new List<BackupTimeModel>();

            if (toRemoveTimes.Count > 0)
            {
                _db.RemoveRange(toRemoveTimes);
            }

            foreach (var nt in newTimes)
            {
                if (!dbEntity.Times.Any(et => et.Time == nt.Time))
                {
                    dbEntity.Times.Add(new BackupTimeModel
                    {
                        Time = nt.Time,
                        BackupId = dbEntity.Id
                    });
                }
            }

            // FTP links are matched by FtpId in the same way; when KoristiFtp is false the wanted
            // list is empty, so every stored link ends up in toRemoveFtps.
            var newFtpIds = model.KoristiFtp
                ? (model.Ftps ?? new List<BackupFtpModel>()).Select(f => f.FtpId).Distinct().ToList()
                : new List<int>();

            var toRemoveFtps = dbEntity.Ftps?
                .Where(ef => !newFtpIds.Contains(ef.FtpId))
                .ToList() ?? new List<BackupFtpModel>();

            if (toRemoveFtps.Count > 0)
            {
                _db.RemoveRange(toRemoveFtps);
            }

            if (model.KoristiFtp)
            {
                foreach (var ftpId in newFtpIds)
                {
                    if (!dbEntity.Ftps.Any(f => f.FtpId == ftpId))
                    {
                        dbEntity.Ftps.Add(new BackupFtpModel
                        {
                            FtpId = ftpId,
                            BackupId = dbEntity.Id
                        });
                    }
                }
            }
            else
            {
                if (dbEntity.Ftps is not null && dbEntity.Ftps.Count > 0)
                {
                    _db.RemoveRange(dbEntity.Ftps);
                    // Clearing the loaded collection keeps dbEntity.Ftps empty in memory after the
                    // removals.
                    dbEntity.Ftps.Clear();
                }
            }

            await _db.SaveChangesAsync();

            // Returns a fresh query of the saved row with both collections included.
            return await ReloadAsync(dbEntity.Id);
        }

        /// <summary>
        /// Does nothing when no backup has the given Id; otherwise it marks the times, FTP links
        /// and every BackupHistories row with that BackupModelId for removal and commits them with
        /// the parent in one SaveChangesAsync.
        /// </summary>
        public async Task DeleteAsync(int backupId)
        {
            var entity = await _db.Backups
                .Include(b => b.Times)
                .Include(b => b.Ftps)
                .FirstOrDefaultAsync(b => b.Id == backupId);

            if (entity is null)
            {
                return;
            }

            if (entity.Times?.Count > 0)
            {
                _db.RemoveRange(entity.Times);
            }

            if (entity.Ftps?.Count > 0)
            {
                _db.RemoveRange(entity.Ftps);
            }

            var histories = await _db.BackupHistories
                .Where(h => h.BackupModelId == backupId)
                .ToListAsync();

            if (histories.Count > 0)
            {
                _db.RemoveRange(histories);
            }

            _db.Backups.Remove(entity);
            await _db.SaveChangesAsync();
        }

        /// <summary>
        /// Uses FirstAsync, so it throws if the row no longer exists.
        /// </summary>
        private async Task<BackupModel> ReloadAsync(int id)
        {
            return await _db.Backups
                .Include(b => b.Times)
                .Include(b => b.Ftps)
                .FirstAsync(b => b.Id == id);
        }

        /// <summary>
        /// Changes the model in place; callers run it before reading Times and Ftps.
        /// </summary>
        private void Normalize(BackupModel model)
        {
            if (string.IsNullOrWhiteSpace(model.Label))
            {
                // A blank label becomes CFG- followed by the configuration id, e.g. 7 gives CFG-7.
                model.Label = $"CFG-{model.ConfigurationID}";
            }

            if (!model.KoristiFtp)
            {
                if (string.IsNullOrWhiteSpace(model.RemoteFolder))
                {
                    model.RemoteFolder = "/";
                }

                // Without FTP, any links supplied on the model are dropped.
                model.Ftps?.Clear();
            }
            else
            {
                if (string.IsNullOrWhiteSpace(model.RemoteFolder))
                {
                    model.RemoteFolder = "/";
                }

                // A value typed as backup\daily with a trailing space becomes backup/daily, then
                // /backup/daily, then /backup/daily/.
                model.RemoteFolder = model.RemoteFolder.Replace('\\', '/').Trim();

                if (!model.RemoteFolder.StartsWith('/'))
                {
                    model.RemoteFolder = "/" + model.RemoteFolder;
                }

                if (!model.RemoteFolder.EndsWith('/'))
                {
                    model.RemoteFolder += "/";
                }
            }

            if (model.Times is not null && model.Times.Count > 0)
            {
                // Removes duplicate times and sorts the rest in ascending order.
                model.Times = model.Times
                    .GroupBy(t => t.Time)
                    .Select(g => g.First())
                    .OrderBy(t => t.Time)
                    .ToList();
            }

            // Only negative counts are raised to 1; zero is kept as it is.
            if (model.BrojKopija < 0)
            {
                model.BrojKopija = 1;
            }

            if (model.BrojKopijaEnu < 0)
            {
                model.BrojKopijaEnu = 1;
            }

            if (model.BrojKopijaBo < 0)
            {
                model.BrojKopijaBo = 1;
            }
        }
    }
}
