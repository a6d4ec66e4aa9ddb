/*
 * Every 20 seconds ExecuteAsync loads the enabled plans and hands each one whose scheduled time
 * fell since the previous tick to TriggerNowAsync, the same entry used for manual runs.
 * TriggerNowAsync guards each plan with two shared dictionaries, one for plans in flight and one
 * for finish times, and starts RunAsync on the thread pool. RunAsync opens its own DI scope, then
 * for each database runs dump, zip, prune and upload in that order, reporting every step to the
 * progress store and the notifier. Whatever the outcome, it saves a history row before sending the
 * final notification.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Compression;
using System.Text.Json;
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Models;
using FluentFTP;
using Microsoft.EntityFrameworkCore;
using Renci.SshNet;
using Serilog;
using static BackupMonitor.Service.Helper.GlobalneProgress;

namespace BackupMonitor.Service.Services
{
    /// <summary>
    /// Runs each enabled backup plan at its times of day (local time) and on demand. A run dumps
    /// the plan's databases (Firebird with gbak, SQLite with sqlite3), zips each dump into the
    /// configuration's backup folder, keeps only the newest copies, uploads the zips to the plan's
    /// FTP/SFTP servers and writes one history row.
    /// </summary>
    public class BackupScheduler(IServiceScopeFactory scopeFactory) : BackgroundService, IBackupScheduler
    {
        /// <summary>
        /// A plan cannot start again until two minutes after its last run finished; for example, a
        /// run ending at 08:00:30 blocks triggers until 08:02:30, scheduled ones included.
        /// </summary>
        private static readonly TimeSpan CoolDown = TimeSpan.FromMinutes(2);
        /// <summary>
        /// Used as a set of plan ids; the byte value is ignored.
        /// </summary>
        private readonly ConcurrentDictionary<int, byte> _running = new();
        private readonly ConcurrentDictionary<int, DateTime> _finishedUtc = new();

        public bool IsRunning(int backupModelId) => _running.ContainsKey(backupModelId);

        public Task<bool> TriggerNowAsync(int backupModelId)
        {
            // The cool-down is checked before the running flag is claimed, so a rejected trigger
            // leaves no state behind.
            if (_finishedUtc.TryGetValue(backupModelId, out var finished) && DateTime.UtcNow - finished < CoolDown)
                return Task.FromResult(false);
            // TryAdd is atomic, so of two simultaneous triggers for the same plan only one starts
            // a run.
            if (!_running.TryAdd(backupModelId, 0))
                return Task.FromResult(false);

            // Not awaited: the caller gets true at once. An exception escaping RunAsync does not
            // reach the caller, but the finally still releases the plan.
            _ = Task.Run(async () =>
            {
                try { await RunAsync(backupModelId); }
                finally
                {
                    // The finish time is written before the running flag is removed, so there is
                    // no moment when neither guard blocks a new trigger.
                    _finishedUtc[backupModelId] = DateTime.UtcNow;
                    _running.TryRemove(backupModelId, out _);
                }
            });
            return Task.FromResult(true);
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // The window starts at service start, so times earlier in the day are not caught up.
            var last = TimeOnly.FromDateTime(DateTime.Now);
            using var timer = new PeriodicTimer(TimeSpan.FromSeconds(20));
            while (await timer.WaitForNextTickAsync(stoppingToken))
            {
                var now = TimeOnly.FromDateTime(DateTime.Now);
                try
                {
                    // A new scope per tick gives each check a fresh DbContext, which is scoped
                    // while this service is a singleton.
                    using var scope = scopeFactory.CreateScope();
                    var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
                    var plans = await db.Backups.AsNoTracking().Include(b => b.Times).Where(b => b.Enabled).ToListAsync(stoppingToken);
                    // TimeOnly.IsBetween includes the start, excludes the end and wraps past
                    // midnight: with last 23:59:55 and now 00:00:15, a plan time of 00:00:00
                    // matches, and the next window starts at 00:00:15, so it fires only once.
                    foreach (var plan in plans.Where(p => p.Times.Any(t => t.Time.IsBetween(last, now))))
                    {
                        Log.Information("Zakazani bekap {Label} u {Time}", plan.Label, now);
                        // Returns as soon as the run is started, so several plans can run in
                        // parallel; a false result (already running or cooling down) is ignored.
                        await TriggerNowAsync(plan.Id);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "BackupScheduler - greška pri proveri rasporeda bekapa.");
                }
                // The window moves on even when the check threw, so times inside that window are
                // not tried again.
                last = now;
            }
        }

        private async Task RunAsync(int backupModelId)
        {
            // Runs on the thread pool outside any request, so it needs its own scope for the
            // DbContext and scoped services.
            using var scope = scopeFactory.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var notifier = scope.ServiceProvider.GetRequiredService<IBackupNotifier>();
            var encryption = scope.ServiceProvider.GetRequiredService<IEncryptionService>();

            // FirstAsync throws if the plan or its configuration no longer exists; this happens
            // before the try, so such a run ends without a history row or notifier events.
            var plan = await db.Backups.AsNoTracking().Include(b => b.Ftps).FirstAsync(b => b.Id == backupModelId);
            var config = await db.Configurations.AsNoTracking().FirstAsync(c => c.Id == plan.ConfigurationID);
            var ftpIds = (plan.Ftps ?? new()).Select(f => f.FtpId).ToList();
            // When the plan does not use FTP no servers are loaded and the upload step is skipped
            // for every database.
            var ftps = plan.KoristiFtp ? await db.Ftps.AsNoTracking().Where(f => ftpIds.Contains(f.Id)).ToListAsync() : new List<FtpModel>();

            // Key of the progress entry and its messages; a plan with id 7 and no label uses
            // "backup-7", and plans with the same label share one entry.
            var key = plan.Label ?? $"backup-{plan.Id}";
            // The main database always comes first, followed by the ENU and Backoffice databases
            // when enabled, each with its own number of copies to keep; an unset path becomes
            // empty and fails the run at its dump step.
            var databases = new List<(string Key, string Phase, string Path, int Copies)> { ("main", "Hotelier", config.HotelierDatabase ?? string.Empty, plan.BrojKopija) };
            if (plan.DodajEnu) databases.Add(("enu", "ENU", plan.EnuPutanja ?? string.Empty, plan.BrojKopijaEnu));
            if (plan.DodajBo) databases.Add(("bo", "Backoffice", plan.BoPutanja ?? string.Empty, plan.BrojKopijaBo));

            // The history row and the notifications name only the main database, even while ENU or
            // Backoffice steps are running.
            var result = new BackupResult { DatabaseName = Path.GetFileName(databases[0].Path), StartedUtc = DateTime.UtcNow };
            // One progress step per database plus a final step that has neither dump nor zip;
            // upload is shown only when the plan uses FTP.
            InitProgress(key, databases.Select(d => new StepInfo(d.Key, $"{d.Phase}: {Path.GetFileName(d.Path)}") { SupportsUpload = plan.KoristiFtp })
                .Append(new StepInfo("final", "Završetak") { SupportsDump = false, SupportsZip = false }), "Start");
            Globalne.DodajPorukuZa(key, "Bekap pokrenut.");
            await notifier.NotifyStartedAsync(plan.Id, result.DatabaseName, result.StartedUtc, CancellationToken.None);

            // Remembers which step was running, so the catch can mark that step as failed.
            string? currentStep = null;
            try
            {
                foreach (var database in databases)
                {
                    currentStep = database.Key;
                    var name = Path.GetFileName(database.Path);
                    UpdateStepState(key, database.Key, StepState.Running);
                    UpdatePhase(key, database.Phase);

                    UpdateStepSub(key, database.Key, StepSub.Dump);
                    await notifier.NotifyPhaseAsync(plan.Id, name, "Dump", database.Path, CancellationToken.None);
                    Globalne.DodajPorukuZa(key, $"Dump baze {name}...");
                    var dump = await DumpAsync(database.Path, config.BackupFolder!, encryption);

                    UpdateStepSub(key, database.Key, StepSub.Zip);
                    await notifier.NotifyPhaseAsync(plan.Id, name, "Zip", null, CancellationToken.None);
                    // The zip is named after the database file and the local time, for example
                    // hotel_dd_MM_yyyy_HH_mm_ss.zip for hotel.fdb.
                    var zipPath = Path.Combine(config.BackupFolder!, $"{Path.GetFileNameWithoutExtension(database.Path)}_{DateTime.Now:dd_MM_yyyy_HH_mm_ss}.zip");
                    using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                        zip.CreateEntryFromFile(dump, Path.GetFileName(dump));
                    // Only the zip is kept; the raw dump is removed once it has been added.
                    File.Delete(dump);
                    Globalne.DodajPorukuZa(key, $"Kreiran ZIP: {Path.GetFileName(zipPath)}");
                    // Path and size are recorded for the main database only.
                    if (database.Key == "main")
                    {
                        result.LocalZipPath = zipPath;
                        result.ZipSizeBytes = new FileInfo(zipPath).Length;
                    }
                    // Runs after the new zip is written, so the new zip counts as one of the
                    // copies kept.
                    KeepNewest(config.BackupFolder!, Path.GetFileNameWithoutExtension(database.Path), database.Copies);

                    if (plan.KoristiFtp)
                    {
                        UpdateStepSub(key, database.Key, StepSub.Upload);
                        await notifier.NotifyPhaseAsync(plan.Id, name, "Upload", null, CancellationToken.None);
                        // Servers are tried in turn; UploadAsync returns failures instead of
                        // throwing, so one bad server does not stop the others or the run.
                        foreach (var ftp in ftps)
                        {
                            var upload = await UploadAsync(ftp, zipPath, plan.RemoteFolder, encryption);
                            result.Uploads.Add(upload);
                            Globalne.DodajPorukuZa(key, upload.Success ? $"Poslato na {ftp.Name}." : $"Slanje na {ftp.Name} nije uspelo: {upload.Error}");
                            await notifier.NotifyUploadResultAsync(plan.Id, name, ftp.Name, upload.Success, upload.Error, CancellationToken.None);
                        }
                    }
                    UpdateStepState(key, database.Key, StepState.Done);
                }

                currentStep = "final";
                UpdatePhase(key, "Final");
                // All is true on an empty list, so a run without FTP, or with no servers, counts
                // as Success; with two databases and two servers, a single failed upload gives
                // PartialSuccess.
                result.Status = result.Uploads.All(u => u.Success) ? BackupJobStatus.Success : BackupJobStatus.PartialSuccess;
                UpdateStepState(key, "final", StepState.Done);
                Globalne.DodajPorukuZa(key, "Bekap završen.");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "BackupScheduler - bekap {Label} nije uspeo.", key);
                result.Status = BackupJobStatus.Failed;
                result.Error = ex.Message;
                UpdateStepState(key, currentStep ?? "final", StepState.Error);
                Globalne.DodajPorukuZa(key, $"Greška: {ex.Message}");
            }

            // Reached on success and failure alike, so every run that got this far leaves exactly
            // one history row.
            result.FinishedUtc = DateTime.UtcNow;
            db.BackupHistories.Add(new BackupHistoryModel
            {
                BackupModelId = plan.Id,
                DatabaseName = result.DatabaseName,
                Status = result.Status.ToString(),
                StartedUtc = result.StartedUtc,
                FinishedUtc = result.FinishedUtc,
                LocalZipPath = result.LocalZipPath,
                SizeBytes = result.ZipSizeBytes,
                UploadSummaryJson = JsonSerializer.Serialize(result.Uploads),
                Error = result.Error
            });
            await db.SaveChangesAsync();

            // The final notification is sent only after the history row is saved, and only one of
            // the two kinds is sent.
            if (result.Status == BackupJobStatus.Failed)
                await notifier.NotifyErrorAsync(plan.Id, result.DatabaseName, result.Error!, CancellationToken.None);
            else
                await notifier.NotifyCompletedAsync(plan.Id, result, CancellationToken.None);
            MarkRunning(key, false);
        }

        /// <summary>
        /// Writes the dump next to the zips: a .fdb through gbak to a .fbk, a .db through sqlite3 to
        /// a .sql. Returns the dump's path.
        /// </summary>
        private static async Task<string> DumpAsync(string databasePath, string backupFolder, IEncryptionService encryption)
        {
            // sqlite3 would create a missing database instead of failing.
            if (!File.Exists(databasePath))
                throw new FileNotFoundException($"Baza ne postoji: {databasePath}", databasePath);
            // For example, C:\data\hotel.fdb with folder D:\bk gives D:\bk\hotel, to which .fbk or
            // .sql is appended.
            var baseName = Path.Combine(backupFolder, Path.GetFileNameWithoutExtension(databasePath));
            // The extension is lowercased, so .FDB and .Db are accepted too; any other extension
            // fails the run.
            switch (Path.GetExtension(databasePath).ToLowerInvariant())
            {
                case ".fdb":
                    // Globalne.Ostalo must already be loaded; gbak's path, login and port all come
                    // from it.
                    var ostalo = Globalne.Ostalo!;
                    // ArgumentList passes each item as a separate argument, so paths with spaces
                    // need no quoting; the host/port:path form points gbak at the local Firebird
                    // server on the configured port.
                    var psi = new ProcessStartInfo(ostalo.GbakPath!)
                    {
                        ArgumentList = { "-b", "-user", ostalo.DatabaseUsername!, "-password", encryption.Decrypt(ostalo.DatabasePassword!),
                            $"localhost/{ostalo.DatabasePort}:{databasePath}", baseName + ".fbk" },
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        UseShellExecute = false,
                        CreateNoWindow = true
                    };
                    using (var proc = Process.Start(psi)!)
                    {
                        // Both output streams are read before waiting for exit, so gbak cannot
                        // stall on a full pipe.
                        var stdOut = proc.StandardOutput.ReadToEndAsync();
                        var stdErr = proc.StandardError.ReadToEndAsync();
                        await proc.WaitForExitAsync();
                        // A non-zero exit code fails the run, with stderr followed by stdout in
                        // the message.
                        if (proc.ExitCode != 0)
                            throw new InvalidOperationException($"gbak dump failed: {await stdErr}{await stdOut}");
                    }
                    return baseName + ".fbk";
                case ".db":
                    await SqLiteService.DumpSqliteAsync("sqlite3", databasePath, baseName + ".sql");
                    return baseName + ".sql";
                default:
                    throw new InvalidOperationException($"Nepodržan tip baze: {databasePath}");
            }
        }

        /// <summary>
        /// Keeps the newest <paramref name="copies"/> zips of one database in the folder.
        /// </summary>
        private static void KeepNewest(string folder, string databaseBaseName, int copies)
        {
            // Zips are ordered by last write time, newest first, and everything past the first
            // copies is deleted; with copies set to 3 and five matching zips, the two oldest go.
            foreach (var old in new DirectoryInfo(folder).GetFiles(databaseBaseName + "_*.zip")
                         .OrderByDescending(f => f.LastWriteTimeUtc).Skip(copies))
                old.Delete();
        }

        private static async Task<PerFtpUploadResult> UploadAsync(FtpModel ftp, string zipPath, string remoteFolder, IEncryptionService encryption)
        {
            // The folder and the file name are joined directly, so the folder needs its trailing
            // slash: "/backups/" plus the zip name gives "/backups/" followed by that name.
            var result = new PerFtpUploadResult { FtpId = ftp.Id, ServerName = ftp.Name, RemotePath = remoteFolder + Path.GetFileName(zipPath) };
            try
            {
                // Decrypting inside the try turns a bad stored password into this server's upload
                // error rather than a failed run.
                var password = encryption.Decrypt(ftp.Password);
                if (string.Equals(ftp.Encryption, "SFTP", StringComparison.OrdinalIgnoreCase))
                {
                    using var sftp = new SftpClient(ftp.Address, ftp.Port, ftp.Username, password);
                    await sftp.ConnectAsync(CancellationToken.None);
                    var folder = "";
                    // Each level is created in turn from the root: "a/b" checks "/a", then "/a/b".
                    foreach (var part in remoteFolder.Split('/', StringSplitOptions.RemoveEmptyEntries))
                    {
                        folder += "/" + part;
                        if (!sftp.Exists(folder)) sftp.CreateDirectory(folder);
                    }
                    using var file = File.OpenRead(zipPath);
                    // SSH.NET's UploadFile is synchronous, so it runs on the thread pool.
                    await Task.Run(() => sftp.UploadFile(file, result.RemotePath));
                }
                else
                {
                    await using var client = new AsyncFtpClient(ftp.Address, ftp.Username, password, ftp.Port);
                    // Any value other than explicit or implicit, null included, means plain FTP.
                    client.Config.EncryptionMode = ftp.Encryption?.ToLowerInvariant() switch
                    {
                        "explicit" => FtpEncryptionMode.Explicit,
                        "implicit" => FtpEncryptionMode.Implicit,
                        _ => FtpEncryptionMode.None
                    };
                    await client.Connect();
                    // An existing remote file is overwritten, and missing remote folders are
                    // created.
                    var status = await client.UploadFile(zipPath, result.RemotePath, FtpRemoteExists.Overwrite, createRemoteDir: true);
                    if (status == FtpStatus.Failed) throw new InvalidOperationException("Upload failed.");
                }
                // Reached only when the connection and the upload did not throw.
                result.Success = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "BackupScheduler - slanje {Zip} na {Server} nije uspelo.", zipPath, ftp.Name);
                result.Error = ex.Message;
            }
            // Failures come back inside the result rather than as exceptions, so the caller can
            // record every server's outcome.
            return result;
        }
    }
}
