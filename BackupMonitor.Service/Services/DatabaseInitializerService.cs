/*
 * Prepares the database at startup, applies versioned SQLite schema changes and loads
 * configuration rows into the static Globalne holder. InitializeAsync runs the steps in a fixed
 * order: create the database if missing, make sure the Status table holds a schema version,
 * upgrade, then load settings. The upgrade reads the version from Status and runs each block the
 * database is older than. It writes TargetSchemaVersion back only when a block reports a change.
 * Helpers run raw SQL on the context's own connection. Errors are logged and not rethrown, so
 * startup continues with whatever was loaded.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;

using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

using Serilog;

using System.Data;

namespace BackupMonitor.Service.Services
{
    /// <summary>
    /// Takes a scope factory rather than AppDbContext, so it can create its own scope and resolve
    /// the scoped context outside any request.
    /// </summary>
    public class DatabaseInitializerService(IServiceScopeFactory scopeFactory)
    {
        private readonly IServiceScopeFactory _scopeFactory = scopeFactory;

        // 🔢 TARGET VERZIJA ŠEME
        // V1 (2025‑11‑03): Uklanja kolonu BackupModelId iz BackupTimeModel i rekonstruiše tabelu.
        private const int TargetSchemaVersion = 1;

        /// <summary>
        /// The order matters: the version read in RunSchemaUpgradeAsync depends on
        /// EnsureStatusTableAsync having created or patched Status first. Configuration is loaded
        /// only after the schema is in its final shape.
        /// </summary>
        public async Task InitializeAsync()
        {
            // The scope and its AppDbContext are disposed when this method returns, so entities
            // stored in Globalne outlive the context that loaded them.
            using var scope = _scopeFactory.CreateScope();
            var dbContext = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            Log.Information("➖ Inicijalizacija konfiguracije - START");
            try
            {
                //Provera da li direktorijumi postoje,ako ne-kreiraju se!
                await MyProc.EnsureDirectoriesExist(true);
                // 🔧 1) Kreiranje baze (ako ne postoji)
                Log.Information("   ⏳ Kreiranje baze (ako ne postoji)...");

                // Creates the database from the current model only when it does not exist. Tables
                // in an existing database are altered only by the schema upgrade below.
                await dbContext.Database.EnsureCreatedAsync();
                // Only does work under SQLite; other providers return at once, leaving the version
                // lookup to fall back to 0.
                await EnsureStatusTableAsync(dbContext);
                // Catches its own exceptions, so a failed upgrade is logged and configuration
                // loading still runs.
                await RunSchemaUpgradeAsync(dbContext);

                Log.Information("   ⏳ Učitavanje konfiguracionih parametara...");
                // 🔧 2) Standardno učitavanje konfiguracija
                OstaloModel? ostalo = await dbContext.Ostalo.FirstOrDefaultAsync();
                Globalne.Ostalo = ostalo;
                Log.Information(ostalo != null ? "   ✅ Ostalo konfiguracija učitana" : "   ⚠ Nema podešavanja za ostalo!");

                // Same rule as above: an empty Hubs table leaves Globalne.Hub null.
                HubModel? hub = await dbContext.Hubs.FirstOrDefaultAsync();
                Globalne.Hub = hub;
                Log.Information(hub != null ? $"   ✅ Hub konfiguracija učitana: {hub.HubName}" : "   ⚠ Nema Hub konfiguracije!");

                // ToListAsync gives an empty list, not null, when there are no FTP rows.
                List<FtpModel> ftps = await dbContext.Ftps.ToListAsync();
                Globalne.FtpServers = ftps;
                Log.Information(ftps.Any() ? $"   ✅ FTP serveri učitani ({ftps.Count})" : "   ⚠ Nema FTP servera u bazi!");

                // Only rows with IsActive set reach Globalne.Configurations; inactive
                // configurations are not loaded.
                List<ConfigurationModel> configs = await dbContext.Configurations.Where(c => c.IsActive).ToListAsync();
                foreach (var item in configs)
                {
                    Log.Information("   ✅ Konfiguracija učitana: " + item.Label);
                }
                Globalne.Configurations = configs;

                // Runs after Globalne is populated.
                await MyProc.EnsureDirectoriesExist(false);

                Log.Information("➖ Inicijalizacija konfiguracije - END");
            }
            catch (Exception ex)
            {
                // An exception stops the remaining steps. Globalne fields set before the failure
                // keep their new values, and later ones keep whatever they held before.
                Log.Error(ex, "❌ Greška tokom inicijalizacije / upgrade-a.");
            }
        }


        /// <summary>
        /// Example: a stored version of 0 with a target of 1 runs the V1 block; a stored version of
        /// 1 returns at once.
        /// </summary>
        private async Task RunSchemaUpgradeAsync(AppDbContext db)
        {
            try
            {
                int current = await GetCurrentSchemaVersionAsync(db);
                if (current >= TargetSchemaVersion)
                {
                    Log.Information("   ℹ VerzijaBaze {Current} >= TargetSchemaVersion {Target} – nema upgrade-a.", current, TargetSchemaVersion);
                    return;
                }

                Log.Information("   🔧 Pokrećem upgrade (trenutna VerzijaBaze={Current}, target={Target})...", current, TargetSchemaVersion);

                bool upgradePerformed = false;
                // A null provider name becomes an empty string, which fails the Sqlite check and
                // falls through to the warning.
                var provider = db.Database.ProviderName ?? "";
                if (provider.Contains("Sqlite", StringComparison.OrdinalIgnoreCase))
                {
                    // Određeni upgrade blokovi po redosledu:
                    if (current < 1) // 1.0.0 -> 1.0.1 (popravka rekonstrukcije BackupTimeModel)
                    {
                        // Each block is guarded by the stored version, so it runs only on
                        // databases older than that block.
                        var v1Applied = await UpgradeSqlite_V1_EnsureBackupTimeModelFixAsync(db);
                        if (v1Applied) upgradePerformed = true;
                    }
                }
                else
                {
                    Log.Warning("   ⚠ Provider '{Provider}' nije SQLite – upgrade preskočen.", provider);
                }

                // When no block changed anything, the version is not written. For example, a table
                // already without BackupModelId stays at 0, and the same check runs on the next
                // start.
                if (upgradePerformed)
                {
                    // Writes the final target, not the number of the last block run.
                    await SetSchemaVersionAsync(db, TargetSchemaVersion);
                    Log.Information("   ✅ Upgrade završen. VerzijaBaze postavljena na {Version}.", TargetSchemaVersion);
                }
                else
                {
                    Log.Information("   ℹ Nije izvršen nijedan upgrade blok – verzija ostaje {Current}.", current);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "   ❌ Greška tokom RunSchemaUpgradeAsync.");
            }
        }

        /// <summary>
        /// Handles three cases. If Status is missing, it is created with one row at version 0. If
        /// Status exists without VerzijaBaze, the column is added with default 1. If both exist,
        /// nothing happens. An existing Status with the column but no rows gets no row here;
        /// SetSchemaVersionAsync inserts one later.
        /// </summary>
        private async Task EnsureStatusTableAsync(AppDbContext db)
        {
            var provider = db.Database.ProviderName ?? "";
            if (!provider.Contains("Sqlite", StringComparison.OrdinalIgnoreCase)) return;

            using var conn = db.Database.GetDbConnection();
            // Opens the context's connection only if it is closed, so an already open connection
            // is reused.
            if (conn.State != ConnectionState.Open) await conn.OpenAsync();

            // Proveri postojanje Status
            bool statusExists = await TableExistsSqliteAsync(conn, "Status");
            if (!statusExists)
            {
                Log.Information("   📦 Kreiram tabelu Status (nije postojala) i inicijalizujem VerzijaBaze=0...");
                await ExecuteNonQueryAsync(conn,
                    @"
PRAGMA foreign_keys = OFF;
BEGIN TRANSACTION;

CREATE TABLE Status (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    VerzijaBaze INTEGER NOT NULL
);

INSERT INTO Status (VerzijaBaze) VALUES (0);

COMMIT;
PRAGMA foreign_keys = ON;");
                Log.Information("   ✅ Tabela Status kreirana i postavljena VerzijaBaze=0.");
                // Returning here skips the column check, which a freshly created table cannot
                // need.
                return;
            }

            // Ako postoji Status, ali nema kolone VerzijaBaze -> dodaj
            bool hasVersionCol = await ColumnExistsSqliteAsync(conn, "Status", "VerzijaBaze");
            if (!hasVersionCol)
            {
                Log.Information("   ➕ Dodajem kolonu Status.VerzijaBaze (inicijalno 1)...");
                // DEFAULT 1 fills existing rows with version 1. A Status table from before
                // versioning is therefore treated as already past V1, and that upgrade is skipped.
                await ExecuteNonQueryAsync(conn, "ALTER TABLE Status ADD COLUMN VerzijaBaze INTEGER NOT NULL DEFAULT 1;");
                // Osiguraj da postoji red
                await ExecuteNonQueryAsync(conn, @"
INSERT INTO Status (VerzijaBaze)
SELECT 1
WHERE NOT EXISTS(SELECT 1 FROM Status);");
                Log.Information("   ✅ Kolona VerzijaBaze dodata i inicijalizovana (ako je bilo prazno).");
            }
        }

        /// <summary>
        /// Reads the row with the lowest Id. A null, DBNull or unparseable value, a missing table
        /// or any error all give 0.
        /// </summary>
        private async Task<int> GetCurrentSchemaVersionAsync(AppDbContext db)
        {
            try
            {
                object? val = await TryExecuteScalarAsync(db, "SELECT VerzijaBaze FROM Status ORDER BY Id LIMIT 1");
                if (val == null || val == DBNull.Value) return 0;
                // Converting through ToString accepts the 64-bit integer SQLite returns for
                // INTEGER columns. For example, a stored 1 gives 1.
                if (int.TryParse(val.ToString(), out int ver)) return ver;
            }
            catch { /* ignore */ }
            return 0;
        }

        /// <summary>
        /// Updates the lowest-Id row when Status has rows and inserts a new row otherwise. Failures
        /// are logged as warnings, and the version is left as it was.
        /// </summary>
        private async Task SetSchemaVersionAsync(AppDbContext db, int newVersion)
        {
            try
            {

                // Update ako postoji
                object? count = await TryExecuteScalarAsync(db, "SELECT COUNT(*) FROM Status") ?? 0;
                // If the count query fails, TryExecuteScalarAsync returns null and the ?? 0 sends
                // control to the insert branch.
                if (Convert.ToInt32(count) > 0)
                {
                    await ExecNonQueryAsync(db,
                        "UPDATE Status SET VerzijaBaze = @p0 WHERE Id = (SELECT Id FROM Status ORDER BY Id LIMIT 1)",
                        newVersion);
                }
                else
                {
                    await ExecNonQueryAsync(db,
                        "INSERT INTO Status (VerzijaBaze) VALUES (@p0)",
                        newVersion);
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "   ⚠ Neuspešno setovanje VerzijaBaze na {Ver}.", newVersion);
            }
        }

        private async Task<object?> TryExecuteScalarAsync(AppDbContext db, string sql, params object[] parameters)
        {
            try
            {
                using var cmd = db.Database.GetDbConnection().CreateCommand();
                // The connection belongs to the context; it is opened if needed and left open
                // after the command is disposed.
                if (cmd.Connection!.State != ConnectionState.Open) await cmd.Connection.OpenAsync();
                cmd.CommandText = sql;
                for (int i = 0; i < parameters.Length; i++)
                {
                    var p = cmd.CreateParameter();
                    p.ParameterName = $"@p{i}";
                    p.Value = parameters[i] ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
                return await cmd.ExecuteScalarAsync();
            }
            
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Binds parameters the same way as TryExecuteScalarAsync, but exceptions reach the caller;
        /// SetSchemaVersionAsync catches them.
        /// </summary>
        private async Task ExecNonQueryAsync(AppDbContext db, string sql, params object[] parameters)
        {
            using var cmd = db.Database.GetDbConnection().CreateCommand();
            if (cmd.Connection!.State != ConnectionState.Open) await cmd.Connection.OpenAsync();
            cmd.CommandText = sql;
            for (int i = 0; i < parameters.Length; i++)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = $"@p{i}";
                p.Value = parameters[i] ?? DBNull.Value;
                cmd.Parameters.Add(p);
            }
            await cmd.ExecuteNonQueryAsync();
        }

        private async Task<bool> TableExistsSqliteAsync(IDbConnection conn, string table)
        {
            using var cmd = conn.CreateCommand();
            // Compares the name with SQLite's default binary collation, so the match is
            // case-sensitive.
            cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name=@t;";
            var p = cmd.CreateParameter();
            p.ParameterName = "@t";
            p.Value = table;
            cmd.Parameters.Add(p);
            // IDbConnection exposes only synchronous calls, so each is wrapped in Task.Run to give
            // the method an awaitable result.
            object? val = await Task.Run(() => cmd.ExecuteScalar());
            return Convert.ToInt32(val) > 0;
        }

        private async Task<bool> ColumnExistsSqliteAsync(IDbConnection conn, string table, string column)
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = $"PRAGMA table_info('{table?.Replace("'", "''")}');";
            using var rdr = await Task.Run(() => cmd.ExecuteReader());
            while (await Task.Run(() => rdr.Read()))
            {
                // Column index 1 of each table_info row is the column name; the match ignores
                // case.
                string name = rdr.GetString(1);
                if (string.Equals(name, column, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs a raw script without parameters; any SQLite error propagates to the caller.
        /// </summary>
        private async Task ExecuteNonQueryAsync(IDbConnection conn, string sql)
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            await Task.Run(() => cmd.ExecuteNonQuery());
        }

        /// <summary>
        /// Returns true only when BackupModelId was present, so a table already in the new shape
        /// leaves the stored version unchanged. The column is removed by renaming the table,
        /// copying the rows into a fresh table and dropping the old one. EF keeps BackupTimeModel
        /// rows in the BackupTimes table.
        /// </summary>
        private async Task<bool> UpgradeSqlite_V1_EnsureBackupTimeModelFixAsync(AppDbContext db)
        {
            using var conn = db.Database.GetDbConnection();
            if (conn.State != ConnectionState.Open)
                await conn.OpenAsync();

            // Proveri da li postoji kolona BackupModelId
            bool hasOld = await ColumnExistsSqliteAsync(conn, "BackupTimes", "BackupModelId");
            // Whether BackupId already exists decides how the copy step picks each row's foreign
            // key.
            bool hasNew = await ColumnExistsSqliteAsync(conn, "BackupTimes", "BackupId");

            if (!hasOld)
            {
                Log.Information("   ℹ [V1] BackupTimeModel nema kolonu BackupModelId – ništa za menjati.");
                return false;
            }

            Log.Information("   🔄 [V1] Uklanjam kolonu BackupModelId iz BackupTimeModel (rekonstrukcija tabele)...");
            // When BackupId exists it wins, and BackupModelId fills in only where it is null. Rows
            // where both are null are not copied. Duplicates are removed before the unique index
            // is created, because the index would fail on repeated pairs. Example: rows with Id 3
            // and 7 both holding (BackupId 5, Time "08:00") keep only Id 3, since rowid equals the
            // INTEGER PRIMARY KEY.
            await ExecuteNonQueryAsync(conn, @"
                              PRAGMA foreign_keys = OFF;
                              BEGIN TRANSACTION;

                              -- Preimenuj postojeću tabelu
                              ALTER TABLE BackupTimes RENAME TO BackupTimes_old;

                              -- Nova tabela bez kolone BackupModelId
                              CREATE TABLE BackupTimes (
                              Id        INTEGER PRIMARY KEY AUTOINCREMENT,
                              Time      TEXT NOT NULL,
                              BackupId  INTEGER NOT NULL,
                              FOREIGN KEY (BackupId) REFERENCES Backups(Id) ON DELETE CASCADE
                              );

                              -- Prebaci podatke
                              INSERT INTO BackupTimes (Id, Time, BackupId)
                              SELECT 
                              Id,
                              Time,
                              " + (hasNew ? @"CASE 
                              WHEN BackupId IS NOT NULL THEN BackupId
                              ELSE BackupModelId
                              END" : "BackupModelId") + @" AS BackupId
                              FROM BackupTimes_old
                              WHERE (" + (hasNew ? "BackupId IS NOT NULL OR " : "") + @"BackupModelId IS NOT NULL);

                              -- Ukloni duplikate (zadrži prvi po (BackupId, Time))
                              DELETE FROM BackupTimes
                              WHERE rowid NOT IN (
                              SELECT MIN(rowid) FROM BackupTimes GROUP BY BackupId, Time
                              );

                              -- Indeksi
                              CREATE INDEX IF NOT EXISTS IX_BackupTimeModel_BackupId ON BackupTimes(BackupId);
                              CREATE UNIQUE INDEX IF NOT EXISTS UX_BackupTimeModel_BackupId_Time ON BackupTimes(BackupId, Time);

                              -- Stara tabela više nije potrebna
                              DROP TABLE BackupTimes_old;

                              COMMIT;
                              PRAGMA foreign_keys = ON;");
            Log.Information("   ✅ [V1] Kolona BackupModelId uklonjena (tabela rekonstruisana).");
            // True makes RunSchemaUpgradeAsync write the new version to Status.
            return true;
        }
    }
}
