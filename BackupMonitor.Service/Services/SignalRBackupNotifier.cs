/*
 * Sends backup progress as SignalR messages to the one client connection tied to the backup
 * model's configuration. Each public Notify method first reads the client key, label and
 * configuration id through GetConfigAsync, builds an event object wrapped by CommonEnvelope, and
 * hands it to SafeSendAsync, which resolves the connection again and sends under one of five
 * method names. Lookup and send failures are logged and dropped, so a missing model, configuration
 * or connection means no message at all. NotifyCompletedAsync also works out the next scheduled
 * run from the model's BackupTimeModel rows.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Models;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace BackupMonitor.Service.Services
{
    /// <summary>
    /// Implementacija IBackupNotifier koja SignalR notifikacije o backup-ovima
    /// šalje SAMO klijentu čija je konfiguracija vezana za backup-model koji se pokreće.
    ///
    /// Kako radi:
    ///   1) Iz BackupModel.Id čita BackupModel iz baze i nalazi konfiguraciju u Globalne.Configurations (po ConfigurationID).
    ///   2) U SignalRHubService.Connections traži konekciju čija konfiguracija ima isti Id.
    ///   3) Ostali klijenti ostaju netaknuti jer se notifikacija šalje per-connection,
    ///      ne svima.
    /// </summary>
    public class SignalRBackupNotifier : IBackupNotifier
    {
        /// <summary>
        /// Read here only with AsNoTracking, for BackupModel and BackupTimeModel rows, so these
        /// lookups leave no entities attached to the context.
        /// </summary>
        private readonly AppDbContext db;
        /// <summary>
        /// Its Connections list is searched by configuration id to find the client connection for a
        /// backup.
        /// </summary>
        private readonly SignalRHubService _hubService;

        public SignalRBackupNotifier(AppDbContext db, SignalRHubService hubService)
        {
            this.db = db;
            _hubService = hubService;
        }

        // ------------------------------------------------------------ nazivi metoda na klijentu

        private const string MethodStarted = "BackupStarted";
        /// <summary>
        /// These names, with MethodStarted, are passed straight to HubConnection.SendAsync, so each
        /// must match a method name handled at the other end of the connection.
        /// </summary>
        private const string MethodPhase = "BackupPhase";
        private const string MethodUploadResult = "BackupUploadResult";
        private const string MethodCompleted = "BackupCompleted";
        private const string MethodError = "BackupError";

        // ------------------------------------------------------------ pronalaženje konekcije

        private async Task<(HubConnection? conn, BackupModel? model)> ResolveConnectionAsync(int backupModelId, CancellationToken ct)
        {
            try
            {
                // The model is loaded only to learn its ConfigurationID; a missing row ends the
                // lookup with both values null.
                var model = await db.Set<BackupModel>()
                                    .AsNoTracking()
                                    .FirstOrDefaultAsync(b => b.Id == backupModelId, ct);

                if (model is null)
                {
                    Log.Debug("SignalRBackupNotifier: BackupModel {Id} nije pronađen.", backupModelId);
                    return (null, null);
                }

                // Configurations come from the in-memory Globalne.Configurations list, not the
                // database, so a configuration absent from that list means no connection even when
                // the model exists.
                ConfigurationModel? config = Globalne.Configurations
                    .FirstOrDefault(c => c.Id == model.ConfigurationID);

                if (config is null)
                {
                    Log.Debug("SignalRBackupNotifier: Nije pronađena konfiguracija za BackupModel {Id} (ConfigurationID={CfgId}).",
                        backupModelId, model.ConfigurationID);
                    return (null, model);
                }

                // Pronadji konekciju naseg klijenta po Configuration.Id (po ConfigurationID iz BackupModel-a)
                // Konfiguraciju smo vec ucitali kao `config` iz Globalne.Configurations
                SignalRHubService.ClientConnection? clientConn = _hubService.Connections
                    .FirstOrDefault(c => c.Configuration != null && c.Configuration.Id == config.Id);

                // When several connections share the configuration id only the first in
                // Connections is picked; a missing entry or HubConnection yields no send.
                if (clientConn is null || clientConn.HubConnection is null)
                {
                    Log.Debug("SignalRBackupNotifier: Nema aktivne Hub konekcije za konfiguraciju {CfgId}/{Label}.",
                        config.Id, config.Label);
                    return (null, model);
                }

                // A connection that is Connecting, Reconnecting or Disconnected is skipped rather
                // than awaited, so events raised meanwhile are lost, not queued.
                if (clientConn.HubConnection.State != HubConnectionState.Connected)
                {
                    Log.Debug("SignalRBackupNotifier: Konekcija postoji ali nije u stanju Connected (State={State}) za {Label}.",
                        clientConn.HubConnection.State, config.Label);
                    return (null, model);
                }

                return (clientConn.HubConnection, model);
            }
            catch (Exception ex)
            {
                // Any exception, including cancellation through ct, is logged and turned into
                // (null, null), so callers never see it.
                Log.Warning(ex, "SignalRBackupNotifier: Greška pri resolve konekcije za backupModelId={Id}", backupModelId);
                return (null, null);
            }
        }

        private async Task SafeSendAsync(int backupModelId, string serverMethod, object payload, CancellationToken ct)
        {
            // The model part of the tuple is discarded; only a Connected HubConnection lets the
            // send go ahead.
            var (conn, _) = await ResolveConnectionAsync(backupModelId, ct);
            if (conn is null) return;

            try
            {
                // SendAsync does not wait for the receiving method to finish; a failed send is
                // logged below and not rethrown, so SafeSendAsync itself never throws.
                await conn.SendAsync(serverMethod, payload, ct);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "SignalRBackupNotifier: slanje neuspešno (method={Method}, backupModelId={Id})",
                    serverMethod, backupModelId);
            }
        }


        /// <summary>
        /// ClientKey and Label are null when the configuration was not found, while ConfigurationId
        /// is still filled if the model was.
        /// </summary>
        private static object CommonEnvelope(object specific, Guid? clientKey, string? label, int? configurationId)
        {
            return new
            {
                ClientKey = clientKey,
                Label = label,
                ConfigurationId = configurationId,
                Event = specific
            };
        }

        // ------------------------------------------------------------ IBackupNotifier impl

        public async Task NotifyStartedAsync(int backupModelId, string databaseName, DateTime startedUtc, CancellationToken ct)
        {
            // GetConfigAsync and SafeSendAsync each load the same BackupModel, so every
            // notification reads it twice.
            var (clientKey, label, cfgId) = await GetConfigAsync(backupModelId, ct);
            await SafeSendAsync(backupModelId, MethodStarted,
                CommonEnvelope(new
                {
                    BackupModelId = backupModelId,
                    DatabaseName = databaseName,
                    StartedUtc = startedUtc
                }, clientKey, label, cfgId), ct);
        }

        public async Task NotifyPhaseAsync(int backupModelId, string databaseName, string phase, string? detail, CancellationToken ct)
        {
            var (clientKey, label, cfgId) = await GetConfigAsync(backupModelId, ct);
            // PhaseAtUtc is stamped here at send time, not supplied by the caller.
            await SafeSendAsync(backupModelId, MethodPhase,
                CommonEnvelope(new
                {
                    BackupModelId = backupModelId,
                    DatabaseName = databaseName,
                    Phase = phase,
                    Detail = detail,
                    PhaseAtUtc = DateTime.UtcNow
                }, clientKey, label, cfgId), ct);
        }

        public async Task NotifyUploadResultAsync(int backupModelId, string databaseName, string serverName, bool success, string? error, CancellationToken ct)
        {
            var (clientKey, label, cfgId) = await GetConfigAsync(backupModelId, ct);
            // One message per server; Success and Error come straight from the caller, and
            // UploadedAtUtc is the send time.
            await SafeSendAsync(backupModelId, MethodUploadResult,
                CommonEnvelope(new
                {
                    BackupModelId = backupModelId,
                    DatabaseName = databaseName,
                    ServerName = serverName,
                    Success = success,
                    Error = error,
                    UploadedAtUtc = DateTime.UtcNow
                }, clientKey, label, cfgId), ct);
        }

        /// <summary>
        /// Izračunava sledeći zakazani backup (UTC) za BackupModel:
        /// uzima prvo vreme iz rasporeda koje je posle trenutka završetka tekućeg backup-a;
        /// ako takvog nema, prvo vreme iz rasporeda sutradan.
        /// Vraća null ako za backup nema nijednog vremena.
        /// </summary>
        private async Task<DateTime?> ComputeNextBackupUtcAsync(int backupModelId, DateTime finishedUtc, CancellationToken ct)
        {
            // All schedule times for this backup, selected as TimeOnly values with no date.
            List<TimeOnly> times = await db.Set<BackupTimeModel>()
                .AsNoTracking()
                .Where(t => t.BackupId == backupModelId)
                .Select(t => t.Time)
                .ToListAsync(ct);

            // With no schedule, null makes NotifyCompletedAsync fall back to one day after the
            // finish time.
            if (times.Count == 0) return null;

            times = times.OrderBy(t => t).ToList();

            // Schedule times are compared with the finish time on the server's local clock; the
            // result goes back to UTC at the end.
            var finishedLocalTimeOnly = TimeOnly.FromDateTime(finishedUtc.ToLocalTime());
            var finishedLocalDate = finishedUtc.ToLocalTime().Date;

            // Prvo vreme posle završetka backup-a
            TimeOnly next = times
                .FirstOrDefault(t => t > finishedLocalTimeOnly);

            DateTime nextLocal;
            // Example with times 02:00 and 14:00: a finish at 10:00 local picks 14:00 the same
            // day, while a finish at 15:30 finds nothing later and takes the else branch; a time
            // equal to the finish is not later.
            if (next != default && times.Contains(next) && next > finishedLocalTimeOnly)
            {
                // Only hour, minute and second are added to the date, so fractional seconds in a
                // schedule time are dropped.
                nextLocal = finishedLocalDate.AddHours(next.Hour).AddMinutes(next.Minute).AddSeconds(next.Second);
            }
            else
            {
                // Tomorrow: prvo konfigurisano vreme
                TimeOnly first = times.First();
                // Continuing the example, a 15:30 finish gives 02:00 the following day, the
                // earliest time because the list was sorted.
                nextLocal = finishedLocalDate.AddDays(1).AddHours(first.Hour).AddMinutes(first.Minute).AddSeconds(first.Second);
            }

            return nextLocal.ToUniversalTime();
        }

        public async Task NotifyCompletedAsync(int backupModelId, BackupResult result, CancellationToken ct)
        {
            var (clientKey, label, cfgId) = await GetConfigAsync(backupModelId, ct);
            // PartialSuccess counts as success for this flag, while Status still carries the exact
            // value as text.
            bool successBool = result.Status == BackupJobStatus.Success || result.Status == BackupJobStatus.PartialSuccess;
            // A FinishedUtc left at default is replaced by the current time, so the next run is
            // computed from a real moment.
            DateTime finished = result.FinishedUtc == default ? DateTime.UtcNow : result.FinishedUtc;
            // Unlike the lookup and send steps, this call has no catch, so a database error or
            // cancellation here propagates out before anything is sent.
            DateTime next = await ComputeNextBackupUtcAsync(backupModelId, finished, ct) ?? finished.AddDays(1);
            await SafeSendAsync(backupModelId, MethodCompleted,
                CommonEnvelope(new
                {
                    BackupModelId = backupModelId,
                    DatabaseName = result.DatabaseName,
                    Status = result.Status.ToString(),
                    Success = successBool,
                    result.Error,
                    result.ZipSizeBytes,
                    result.Uploads,
                    result.StartedUtc,
                    finished,
                    next
                }, clientKey, label, cfgId), ct);
        }

        public async Task NotifyErrorAsync(int backupModelId, string databaseName, string error, CancellationToken ct)
        {
            var (clientKey, label, cfgId) = await GetConfigAsync(backupModelId, ct);
            await SafeSendAsync(backupModelId, MethodError,
                CommonEnvelope(new
                {
                    BackupModelId = backupModelId,
                    DatabaseName = databaseName,
                    Error = error,
                    ErrorAtUtc = DateTime.UtcNow
                }, clientKey, label, cfgId), ct);
        }

        // Pomoćna metoda: iz backupModelId vraća (ClientKey, Label, ConfigurationId)
        private async Task<(Guid? ClientKey, string? Label, int? ConfigurationId)> GetConfigAsync(int backupModelId, CancellationToken ct)
        {
            // Every failure, including cancellation, is swallowed and reported as three nulls.
            try
            {
                var model = await db.Set<BackupModel>()
                                    .AsNoTracking()
                                    .FirstOrDefaultAsync(b => b.Id == backupModelId, ct);
                if (model is null) return (null, null, null);

                var config = Globalne.Configurations.FirstOrDefault(c => c.Id == model.ConfigurationID);
                // The model exists but its configuration is not in the in-memory list, so only the
                // id can be reported.
                if (config is null) return (null, null, model.ConfigurationID);

                return (config.ClientKey, config.Label, config.Id);
            }
            catch { return (null, null, null); }
        }
    }
}
