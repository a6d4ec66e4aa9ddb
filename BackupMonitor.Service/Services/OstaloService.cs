/*
 * Reads, writes and deletes OstaloModel rows through the injected AppDbContext, treating the table
 * as a settings store that callers usually read as a single record. GetAsync returns the first row
 * untracked, while the write methods load tracked entities, so assigning their properties and then
 * calling SaveChangesAsync persists the change. Each write saves immediately and logs the affected
 * ID through Serilog's static logger.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Interfaces;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace BackupMonitor.Service.Services;

public class OstaloService:IOstaloService
{
    private readonly AppDbContext _context;
    public OstaloService(AppDbContext context)
    {
        _context = context;
    }
    public async Task<OstaloModel?> GetAsync()
    {
        return await _context
          .Set<OstaloModel>()
          .AsNoTracking()
          .FirstOrDefaultAsync();
    }
    /// <summary>
    /// FindAsync checks entities already tracked by this context before querying, and the entity it
    /// returns is tracked.
    /// </summary>
    public async Task<OstaloModel?> GetByIdAsync(int id)
    {
        return await _context
          .Set<OstaloModel>()
          .FindAsync(id);
    }
    public async Task<OstaloModel?> UpsertAsync(OstaloModel model)
    {
        ArgumentNullException.ThrowIfNull(model);

        // An Id of zero or less means no particular row was requested, so the first existing row
        // is reused; repeated saves of a new model therefore update one row instead of inserting
        // more.
        var existing =
            model.Id > 0
                ? await _context
                    .Set<OstaloModel>()
                    .FirstOrDefaultAsync(x => x.Id == model.Id)
                : await _context
                    .Set<OstaloModel>()
                    .FirstOrDefaultAsync();

        if (existing == null)
        {
            _context.Set<OstaloModel>().Add(model);
            await _context.SaveChangesAsync();

            // Logged after saving, so the Id reflects the row as inserted.
            Log.Information("Ostalo settings inserted with ID {Id}", model.Id);

            return model;
        }

        // Update existing
        existing.GbakPath = model.GbakPath;
        existing.DatabaseUsername = model.DatabaseUsername;
        existing.DatabasePassword = model.DatabasePassword;
        existing.DatabasePort = model.DatabasePort;

        await _context.SaveChangesAsync();

        Log.Information("Ostalo settings updated (ID {Id})", existing.Id);

        return existing;
    }

    /// <summary>
    /// Unlike UpsertAsync, this returns null without inserting when no row has model.Id, and copies
    /// only GbakPath.
    /// </summary>
    public async Task<OstaloModel?> UpdateAsync(OstaloModel model)
    {
        ArgumentNullException.ThrowIfNull(model);

        var existing = await _context
          .Set<OstaloModel>()
          .FirstOrDefaultAsync(x => x.Id == model.Id);

        if (existing == null)
            return null;

        // Update fields
        existing.GbakPath = model.GbakPath;

        await _context.SaveChangesAsync();

        Log.Information("Ostalo settings updated (ID {Id})", existing.Id);

        return existing;
    }

    /// <summary>
    /// An unknown id yields false rather than an exception.
    /// </summary>
    public async Task<bool> DeleteByIdAsync(int id)
    {
        var setting = await _context
          .Set<OstaloModel>()
          .FindAsync(id);

        if (setting == null)
            return false;

        _context.Set<OstaloModel>().Remove(setting);
        await _context.SaveChangesAsync();

        Log.Information("Ostalo settings deleted (ID {Id})", id);

        return true;
    }

    /// <summary>
    /// Rows are loaded first because RemoveRange works on entity instances; false means the table
    /// was already empty.
    /// </summary>
    public async Task<bool> DeleteAllAsync()
    {
        var settings = await _context
          .Set<OstaloModel>()
          .ToListAsync();

        if (settings.Count == 0)
            return false;

        _context.Set<OstaloModel>().RemoveRange(settings);
        await _context.SaveChangesAsync();

        Log.Information("All Ostalo settings deleted");

        return true;
    }
}
