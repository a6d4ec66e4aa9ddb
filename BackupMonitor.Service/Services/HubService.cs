/*
 * Keeps a single hub configuration row in the database and mirrors the current row in
 * Globalne.Hub. Reads use no-tracking queries. Writes go through UpsertAsync or UpdateAsync, which
 * trim name and address, copy the five editable fields, save, set Globalne.Hub and then call
 * EnforceSingleRowAsync to delete every other row. Deletes keep Globalne.Hub in step with what
 * remains. Each public method logs and catches its own failures, returning null, false or an empty
 * model, and only the null-argument checks throw.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Serilog;

namespace BackupMonitor.Service.Services
{
    public class HubService : IHubService
    {
        private readonly AppDbContext _dbContext;

        public HubService(AppDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Returns the first row in the order the database gives; with only one row kept, that row
        /// is the configuration. Null means no row or a logged failure.
        /// </summary>
        public async Task<HubModel?> GetAsync()
        {
            try
            {
                // The result is detached, so edits to it are not saved by later SaveChangesAsync
                // calls on this context.
                return await _dbContext.Hubs.AsNoTracking().FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "HubService - GetAsync error: {Message}", ex.Message);
                return null;
            }
        }

        public async Task<HubModel?> GetByIdAsync(int id)
        {
            try
            {
                return await _dbContext.Hubs.AsNoTracking().FirstOrDefaultAsync(h => h.Id == id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "HubService - GetByIdAsync({Id}) error: {Message}", id, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// An Id above zero targets that row. Otherwise, or if that Id is missing, the first row is
        /// updated, so Id=7 with no row 7 but a row 3 updates row 3. Only an empty table leads to
        /// an insert.
        /// </summary>
        public async Task<HubModel?> UpsertAsync(HubModel model)
        {
            ArgumentNullException.ThrowIfNull(model);

            try
            {
                HubModel? existing = null;
                if (model.Id > 0)
                    existing = await _dbContext.Hubs.FirstOrDefaultAsync(h => h.Id == model.Id);

                existing ??= await _dbContext.Hubs.FirstOrDefaultAsync();

                if (existing == null)
                {
                    // Fields are copied one by one rather than adding the input object, so its Id
                    // and any other properties are not carried into the new row.
                    var entity = new HubModel
                    {
                        HubName          = model.HubName?.Trim(),
                        HubAddress       = model.HubAddress?.Trim(),
                        HubPort          = model.HubPort,
                        KoristiPort      = model.KoristiPort,
                        AutoReconnectDelay = model.AutoReconnectDelay
                    };

                    _dbContext.Hubs.Add(entity);
                    await _dbContext.SaveChangesAsync();
                    // Globalne.Hub receives the tracked entity itself.
                    Globalne.Hub = entity;

                    Log.Information("HubService - created Hub config: {Name}@{Addr}:{Port}",
                        entity.HubName, entity.HubAddress, entity.HubPort);

                    // Runs after the save, so the new row already has its Id, and every other row
                    // is deleted.
                    await EnforceSingleRowAsync(entity.Id);
                    return entity;
                }
                else
                {
                    existing.HubName           = model.HubName?.Trim();
                    existing.HubAddress        = model.HubAddress?.Trim();
                    existing.HubPort           = model.HubPort;
                    existing.KoristiPort       = model.KoristiPort;
                    existing.AutoReconnectDelay = model.AutoReconnectDelay;

                    await _dbContext.SaveChangesAsync();
                    Globalne.Hub = existing;

                    Log.Information("HubService - updated Hub config: {Name}@{Addr}:{Port}",
                        existing.HubName, existing.HubAddress, existing.HubPort);

                    await EnforceSingleRowAsync(existing.Id);
                    return existing;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "HubService - UpsertAsync error: {Message}", ex.Message);
                // A failure yields a new, unsaved HubModel rather than null, with every field at
                // the type's default.
                return new HubModel();
            }
        }

        /// <summary>
        /// Unlike UpsertAsync, only the exact Id is updated; a missing Id logs a warning, returns
        /// null and inserts nothing.
        /// </summary>
        public async Task<HubModel?> UpdateAsync(HubModel model)
        {
            ArgumentNullException.ThrowIfNull(model);

            try
            {
                var existing = await _dbContext.Hubs.FirstOrDefaultAsync(h => h.Id == model.Id);

                if (existing == null)
                {
                    Log.Warning("HubService - UpdateAsync: Hub Id={Id} not found", model.Id);
                    return null;
                }

                existing.HubName           = model.HubName?.Trim();
                existing.HubAddress        = model.HubAddress?.Trim();
                existing.HubPort           = model.HubPort;
                existing.KoristiPort       = model.KoristiPort;
                existing.AutoReconnectDelay = model.AutoReconnectDelay;

                await _dbContext.SaveChangesAsync();
                Globalne.Hub = existing;

                Log.Information("HubService - UpdateAsync applied for Id={Id}", existing.Id);
                // Trims the table to this row, so updating any row removes the others.
                await EnforceSingleRowAsync(existing.Id);
                return existing;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "HubService - UpdateAsync error: {Message}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns false for a missing Id and for a failure alike; true only after the row is
        /// removed.
        /// </summary>
        public async Task<bool> DeleteByIdAsync(int id)
        {
            try
            {
                var existing = await _dbContext.Hubs.FirstOrDefaultAsync(h => h.Id == id);
                if (existing == null) return false;

                _dbContext.Hubs.Remove(existing);
                await _dbContext.SaveChangesAsync();

                // Globalne.Hub is replaced only when it pointed at the deleted row, and then
                // becomes the next remaining row, or null if none is left.
                if (Globalne.Hub?.Id == id)
                    Globalne.Hub = await _dbContext.Hubs.AsNoTracking().FirstOrDefaultAsync();

                Log.Information("HubService - deleted Hub Id={Id}", id);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "HubService - DeleteByIdAsync({Id}) error: {Message}", id, ex.Message);
                return false;
            }
        }

        public async Task<bool> DeleteAllAsync()
        {
            try
            {
                var rows = await _dbContext.Hubs.ToListAsync();
                // An empty table counts as success and leaves Globalne.Hub unchanged.
                if (rows.Count == 0) return true;

                _dbContext.Hubs.RemoveRange(rows);
                await _dbContext.SaveChangesAsync();
                Globalne.Hub = null;

                Log.Information("HubService - deleted all Hub rows");
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "HubService - DeleteAllAsync error: {Message}", ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Deletes every hub row except keepId, where callers pass the row they just saved. Errors
        /// are logged and swallowed, so the caller's save stands even if extra rows remain.
        /// </summary>
        private async Task EnforceSingleRowAsync(int keepId)
        {
            try
            {
                var extras = await _dbContext.Hubs
                    .Where(h => h.Id != keepId)
                    .ToListAsync();

                if (extras.Count == 0) return;

                _dbContext.Hubs.RemoveRange(extras);
                await _dbContext.SaveChangesAsync();

                Log.Information("HubService - EnforceSingleRow removed {Count} extra row(s)", extras.Count);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "HubService - EnforceSingleRowAsync error: {Message}", ex.Message);
            }
        }
    }
}
