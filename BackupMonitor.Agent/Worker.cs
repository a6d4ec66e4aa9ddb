/*
 * Runs as a hosted background worker that keeps a SignalR connection to a local control hub and
 * manages the Windows service named by ServiceName on the hub's behalf. Strings arriving as
 * ReceiveNotification become start, stop, restart, a restart of a second fixed service, a version
 * report, or an update from a zip package. All of these except the version report are serialized
 * through the _ops semaphore, so at most one runs at a time. In parallel, ExecuteAsync checks
 * every three minutes and starts the service if it is not running, unless an update has set
 * IsBusy. ServiceController reads and changes service state, WMI queries supply start mode,
 * executable path and process id, and shared helpers bound the waits, kills and file retries with
 * timeouts.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Configuration;
using Serilog;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Threading;
using System.Reflection;
using System.Security.Principal;
using System.Text.RegularExpressions;

using System.Threading.Tasks;


/// <summary>
/// Registered as a hosted service: ExecuteAsync runs for the host's lifetime and StopAsync tears
/// the hub connection down.
/// </summary>
public class Worker : Microsoft.Extensions.Hosting.BackgroundService
{
    /// <summary>
    /// Supplies the SignalR port under the key SignalRPort; no other setting is read.
    /// </summary>
    private readonly IConfiguration _configuration;
    public Worker(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    /// <summary>
    /// Created in ExecuteAsync, so it is null before then; StopAsync and TryStartWithRetry check
    /// for null before using it.
    /// </summary>
    private HubConnection? _connection;
    /// <summary>
    /// Name of the managed Windows service, used by every ServiceController, WMI query and wait in
    /// the start, stop, restart, check and update paths.
    /// </summary>
    private const string ServiceName = "OBLEBEX";
    // označava da je servis zauzet (npr. tokom ažuriranja) i da ne treba preduzimati dodatne akcije
    public bool IsBusy { get; set; } = false;

    /// <summary>
    /// Binary semaphore with one slot. ExecuteSerializedAsync and UpdateServiceAsync each hold it
    /// for the whole operation, so a stop command that arrives during an update waits until the
    /// update releases it.
    /// </summary>
    private readonly SemaphoreSlim _ops = new SemaphoreSlim(1, 1);

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        string port = _configuration.GetSection("SignalRPort").Value!;
        // start SignalR connection to control
        _connection = new HubConnectionBuilder()
            .WithUrl($"http://localhost:{port}/controlhub")
            .WithAutomaticReconnect()
            .Build();
        // Raised while automatic reconnection is in progress; only the log level depends on
        // whether the cause is a recognized network drop.
        _connection.Reconnecting += error =>
        {
            // Agent se može privremeno gasiti tokom update/restart, ali i u normalnim prekidima konekcije.
            // Koristimo Debug da ne „prepuni“ Error log očekivanim dešavanjima.
            if (IsExpectedNetworkDisconnect(error))
                Log.Debug("SignalR reconnecting (očekivano u toku restart-a servisa).");
            else
                Log.Warning(error, "SignalR reconnecting...");
            return Task.CompletedTask;
        };
        _connection.Reconnected += id =>
        {
            Log.Information("SignalR reconnected. ConnectionId={ConnectionId}", id);
            return Task.CompletedTask;
        };
        // Raised when the connection ends for good, including after automatic reconnection gives
        // up. A fresh start cycle then runs unless the host is stopping, and StopAsync relies on
        // that check.
        _connection.Closed += async error =>
        {
            if (IsExpectedNetworkDisconnect(error))
                Log.Information("SignalR connection closed (očekivano u toku restart-a). Pokušaću ponovo da se povežem.");
            else
                Log.Error(error, "SignalR connection closed. Will retry start.");
            // pokušaj da restartuj konekciju ako se prekine
            if (!stoppingToken.IsCancellationRequested)
            {
                await TryStartWithRetry(stoppingToken);
            }
        };

        // Every control message is a single string; a null payload becomes empty, falls through to
        // the default case and does nothing.
        _connection.On<string>("ReceiveNotification", async raw =>
        {
            var payload = raw ?? string.Empty;

            // "agentversion" je metrika — NE sme se uzimati kao admin komanda.
            if (string.Equals(payload, "agentversion", StringComparison.OrdinalIgnoreCase))
            {
                // Answered without taking _ops, so a version query gets a reply even while an
                // update or restart holds the semaphore.
                await PublishAgentVersionAsync(_connection);
                return;
            }

            // Update komanda koja nosi putanju do zip fajla
            if (payload.StartsWith("update@", StringComparison.OrdinalIgnoreCase))
            {
                // Only the file name is kept, so update@D:\incoming\pkg.zip yields pkg.zip.
                // UpdateServiceAsync combines it with its fixed update folder, which means the
                // directory part sent by the control side is ignored.
                var updatePath = payload.Substring("update@".Length);
                var updateFile = Path.GetFileName(updatePath);
                if (!updateFile.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                {
                    Log.Error("Neispravan update fajl: {File}. Dozvoljen je samo .zip.", updatePath);
                    return;
                }

                // UpdateServiceAsync takes _ops itself rather than going through
                // ExecuteSerializedAsync.
                await UpdateServiceAsync(updateFile);
                return;
            }

            // Servisne komande
            switch (payload.ToLowerInvariant())
            {
                // Matching is case-insensitive because the payload was lowercased. Start and Stop
                // are synchronous and are wrapped in completed tasks only to fit
                // ExecuteSerializedAsync.
                case "start":
                    await ExecuteSerializedAsync(() =>
                    {
                        StartService();
                        return Task.CompletedTask;
                    });
                    break;
                case "stop":
                    await ExecuteSerializedAsync(() =>
                    {
                        StopService();
                        return Task.CompletedTask;
                    });
                    break;
                case "restart":
                    await ExecuteSerializedAsync(() =>
                    {
                        return RestartService();
                    });
                    break;
                // Acts on a separate service whose name is a constant inside the called method,
                // not on ServiceName.
                case "restarthotelier":
                    await ExecuteSerializedAsync(() =>
                    {
                        return RestartHotelierService();
                    });
                    break;
                // Unknown commands are ignored without logging.
                default:
                    break;
            }
        });

        // The monitoring loop below starts whatever the outcome, so service checks continue even
        // if all five connection attempts fail.
        await TryStartWithRetry(stoppingToken);

        // Proverava i pokreće servis svakih 3 minuta
        var checkInterval = TimeSpan.FromMinutes(3);
        // The first check is due three minutes after startup, not immediately.
        var nextCheck = DateTime.UtcNow + checkInterval;

        while (!stoppingToken.IsCancellationRequested)
        {
            if (DateTime.UtcNow >= nextCheck)
            {
                // While an update holds IsBusy, the check is postponed a full interval rather than
                // starting a service the update has stopped on purpose.
                if (IsBusy)
                {
                    Log.Information("Servis je zauzet, preskočiću proveru servisa.");
                    nextCheck = DateTime.UtcNow + checkInterval;
                    continue;
                }
                // Runs outside _ops, so it can overlap a start, stop or restart command; IsBusy is
                // the only guard, and only updates set it.
                CheckAndStartService();
                nextCheck = DateTime.UtcNow + checkInterval;
            }

            // The loop wakes every second to compare against nextCheck; when stoppingToken is
            // cancelled, this delay throws and ExecuteAsync ends.
            await Task.Delay(1000, stoppingToken);
        }
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        // The base StopAsync cancels stoppingToken before the connection is stopped, so once it is
        // closed the Closed handler sees cancellation and does not retry.
        await base.StopAsync(cancellationToken);

        // Failures while stopping or disposing the connection are logged and not rethrown, so host
        // shutdown still proceeds.
        try
        {
            if (_connection is not null)
            {
                await _connection.StopAsync();
                await _connection.DisposeAsync();
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Greška pri gašenju SignalR konekcije.");
        }
    }

    /// <summary>
    /// Prefers the assembly's informational version and falls back to the product or file version
    /// of the assembly file. Any exception yields unknown, which NormalizeVersion turns into 0.0.0.
    /// </summary>
    private static string GetAgentVersionString()
    {
        try
        {
            var asm = typeof(Worker).Assembly;
            var info = asm
                .GetCustomAttribute<AssemblyInformationalVersionAttribute>()
                ?.InformationalVersion;

            if (!string.IsNullOrWhiteSpace(info))
                return info;

            var fvi = FileVersionInfo.GetVersionInfo(asm.Location);
            return fvi.ProductVersion ?? fvi.FileVersion ?? "unknown";
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Greška pri čitanju verzije agenta.");
            return "unknown";
        }
    }

    private static async Task PublishAgentVersionAsync(HubConnection connection)
    {
        var raw = GetAgentVersionString();
        var normalized = NormalizeVersion(raw);

        if (connection.State != HubConnectionState.Connected)
        {
            Log.Warning("Ne mogu da pošaljem verziju agenta jer SignalR nije povezan. State={State}", connection.State);
            return;
        }

        // An exception from InvokeAsync is not caught here and propagates to the
        // ReceiveNotification handler.
        await connection.InvokeAsync("SendMessageToControl", $"agentversion@{normalized}");
    }
    /// <summary>
    /// Periodic watchdog step: starts the service when its status is not Running, without waiting
    /// for it to come up.
    /// </summary>
    private void CheckAndStartService()
    {
        try
        {
            // Ako je servis onemogućen (Disabled), ne pokušavaj da ga startuješ u petlji
            if (IsServiceDisabled(ServiceName))
            {
                Log.Debug("Backup Monitor servis je onemogućen (Disabled). Preskačem automatsko pokretanje.");
                return;
            }

            using ServiceController sc = new ServiceController(ServiceName);
            // Start is called for any status other than Running; if the SCM refuses, the exception
            // lands in the catches below.
            if (sc.Status != ServiceControllerStatus.Running)
            {
                Log.Information("Backup Monitor servis nije pokrenut, pokušavam da ga pokrenem.");
                sc.Start();
                Log.Information("Backup Monitor servis je pokrenut.");
            }
        }
        catch (InvalidOperationException ioex) when (ioex.InnerException is Win32Exception w32
                                                     && w32.NativeErrorCode == 1058)
        {
            // Win32 error 1058 wrapped in InvalidOperationException is the SCM refusing to start a
            // disabled service. This catch covers the case where the WMI start-mode check above
            // failed and therefore reported not disabled.
            Log.Debug("Backup Monitor servis je Disabled (Win32 1058). Preskačem automatsko pokretanje.");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Greška prilikom provere/pokretanja servisa Backup Monitor.");
        }
    }

    /// <summary>
    /// Handles the start command: starts the service unless it already reports Running, then
    /// returns without waiting for Running. Errors are logged, not rethrown.
    /// </summary>
    private void StartService()
    {
        try
        {
            Log.Information("primljena je start komanda za Backup Monitor Servis");
            using ServiceController sc = new ServiceController(ServiceName);
            if (sc.Status != ServiceControllerStatus.Running)
            {
                sc.Start();
                Log.Information("Bekap monitor servis je uspješno startovan.");
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Greška prilikom pokretanja servisa Backup Monitor.");
        }
    }

    /// <summary>
    /// Handles the stop command and is also the first step of an update. It sends Stop and returns
    /// at once, so a caller that needs Stopped must wait itself, as UpdateServiceAsync does.
    /// </summary>
    private void StopService()
    {
        try
        {
            Log.Information("primljena je stop komanda za Backup Monitor Servis");
            using ServiceController sc = new ServiceController(ServiceName);
            // A Stopped service is left alone; any other status goes to Stop, and a refusal from
            // the SCM is logged in the catch.
            if (sc.Status == ServiceControllerStatus.Stopped) return;
            sc.Stop();
            Log.Information("Backup Monitor Servis je uspješno ugašen");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Greška prilikom gašenja servisa Backup Monitor.");
        }
    }

    /// <summary>
    /// Chooses the restart path by current status. Paused is resumed and counts as restarted.
    /// Running is stopped, with a forced kill after 90 seconds, and then started. Any other status,
    /// such as Stopped, skips the stop phase and goes straight to Start, followed by a 120-second
    /// wait for Running.
    /// </summary>
    private async Task RestartService()
    {
        try
        {
            Log.Information("Restart service - primljena je restart komanda za Backup Monitor");

            // Checked before anything is stopped, because starting a disabled service fails and
            // the restart would leave it stopped.
            if (IsServiceDisabled(ServiceName))
            {
                Log.Warning("Backup Monitor Servis je Disabled. Preskačem restart.");
                return;
            }

            using ServiceController sc = new ServiceController(ServiceName);
            sc.Refresh();

            if (sc.Status == ServiceControllerStatus.Paused)
            {
                Log.Information("Backup Monitor Servis je pauziran. Nastavljam servis.");
                sc.Continue();
                // A timeout here is not caught locally; it reaches the outer catch and is logged
                // as a restart error.
                await WaitForServiceStatusAsync(ServiceName, ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
                Log.Information("✅ Backup Monitor Servis je nastavljen.");
                return;
            }

            if (sc.Status == ServiceControllerStatus.Running)
            {
                Log.Information("Backup Monitor Servis je trenutno pokrenut. Pokušavam da ga zaustavim...");

                // If the service does not accept Stop, no stop is sent, and the wait below then
                // times out into the forced kill.
                if (sc.CanStop)
                {
                    try
                    {
                        // Stop() može da baci InvalidOperationException ako stop "ne uspe" odmah,
                        // iako SCM nastavi sa ažuriranjem statusa nakon nekoliko sekundi.
                        sc.Stop();
                    }
                    catch (InvalidOperationException ex)
                    {
                        Log.Warning(ex, "Stop komanda nije prihvaćena odmah; nastavljam sačekavanje.");
                    }
                }
                else
                {
                    Log.Warning("Servis ne podržava Stop; pokušaću prisilno gašenje procesa ukoliko bude potrebno.");
                }

                Log.Information("Čekam da se Backup Monitor Servis potpuno zaustavi...");
                try
                {
                    // A stop that has not reached Stopped within 90 seconds throws
                    // TimeoutException, which switches to killing the service's process.
                    await WaitForServiceStatusAsync(ServiceName, ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(90));
                    Log.Information("✅ Backup Monitor Servis je zaustavljen.");
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    Log.Warning("Servis se nije zaustavio u zadatom vremenu. Pokušavam prisilno gašenje procesa...");
                    // The restart is abandoned only if the kill path cannot bring the service to
                    // Stopped; in that case Start is never attempted.
                    if (!await TryForceKillServiceProcessAsync(ServiceName, TimeSpan.FromSeconds(15)))
                    {
                        Log.Error("Nije moguće zaustaviti servis ni nakon prisilnog pokušaja. Odustajem od restart-a.");
                        return;
                    }

                    Log.Information("✅ Servisni proces je prisilno ugašen.");
                }
            }

            Log.Information("Pokrećem Backup Monitor Servis...");

            try
            {
                // Refresh drops the status sc cached before the stop or kill, so sc reflects the
                // current state before Start.
                sc.Refresh();
                sc.Start();
            }
            catch (InvalidOperationException ex)
            {
                Log.Error(ex, "Start Backup Monitor Servisa nije uspeo.");
                return;
            }

            Log.Information("Čekam da se Backup Monitor Servis potpuno pokrene...");
            try
            {
                // Startup gets 120 seconds, longer than the 90 allowed for stopping; a timeout
                // ends the restart with an error log and no further action.
                await WaitForServiceStatusAsync(ServiceName, ServiceControllerStatus.Running, TimeSpan.FromSeconds(120));
                Log.Information("✅ Backup Monitor Servis je ponovo pokrenut.");
            }
            catch (System.ServiceProcess.TimeoutException)
            {
                Log.Error("Servis se nije pokrenuo u zadatom vremenu.");
                return;
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Greška prilikom restarta Backup Monitor Servisa.");
        }
    }
    /// <summary>
    /// Restarts a second service named by the local constant. If it is Running, it is stopped with
    /// a 60-second wait for Stopped; it is then started with a 60-second wait for Running. Any
    /// failure, including a wait timeout, ends the sequence and is logged.
    /// </summary>
    private async Task RestartHotelierService()
    {
        const string hotelierServiceName = "HotelierServerService";
        try
        {
            Log.Information("primljena je restart komanda za Hotelier Server Service");
            using ServiceController sc = new ServiceController(hotelierServiceName);
            if (sc.Status == ServiceControllerStatus.Running)
            {
                sc.Stop();
                Log.Information("Čekam da se Hotelier Server Service potpuno zaustavi...");
                await WaitForServiceStatusAsync(hotelierServiceName, ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
                Log.Information("✅ Hotelier Server Service je zaustavljen.");
            }
            // Also reached for any status other than Running, so an already stopped service is
            // simply started.
            sc.Start();
            Log.Information("Čekam da se Hotelier Server Service potpuno pokrene...");
            await WaitForServiceStatusAsync(hotelierServiceName, ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
            Log.Information("✅ Hotelier Server Service je ponovo pokrenut.");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Error restarting Hotelier Server Service.");
        }
    }
    /// <summary>
    /// Replaces the managed service's files with the contents of a zip from the fixed update folder
    /// while the service is stopped. The steps are: stop and wait, extract to a unique temp folder,
    /// delete installed files missing from the package, copy every package file over, then start
    /// and wait. Files whose names begin with appsettings are never deleted and are copied only
    /// when absent, so local configuration survives.
    /// </summary>
    private async Task UpdateServiceAsync(string fajl)
    {
        // Held for the whole update, including both waits, so restart, start and stop commands
        // queue behind it.
        await _ops.WaitAsync();
        try
        {
            Log.Information("Primljena je update komanda za Backup Monitor Servis. Pokrećem updater i izlazim iz servisa.");
            // Lack of administrator rights is logged but does not stop the update; file access may
            // then fail further on.
            if (!IsAdministrator())
                Log.Error("Agent nema administratorska prava. Ažuriranje pod 'Program Files' može da ne uspe zbog ACL ograničenja.");

            // --- Update logika ---
            var updatePath = GetServiceExecutablePath(ServiceName);
            // The name is reduced to its file part again, so a value such as ..\x.zip still
            // resolves inside the update folder.
            var updateFile = Path.GetFileName(fajl ?? string.Empty);
            if (!updateFile.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
            {
                Log.Error("Neispravan update fajl: {File}. Dozvoljen je samo .zip.", fajl);
                return;
            }

            // Minimalno ojačanje: samo fajlovi iz update foldera
            var zipPath = Path.Combine(@"C:\Program Files\Dorbenor NT\Update", updateFile);
            // Both checks run before IsBusy is set and before the service is stopped, so a missing
            // path or missing zip leaves the running service untouched.
            if (updatePath is null)
            {
                Log.Error("Nije pronađena putanja izvršne datoteke Backup Monitor servisa");
                return;
            }
            if (!File.Exists(zipPath))
            {
                Log.Error("Zip fajl za ažuriranje ne postoji: {ZipPath}", zipPath);
                return;
            }

            // Označi da je servis zauzet PRE nego što zaustaviš servis,
            // da timer loop ne reaguje pogrešno dok se update radi
            IsBusy = true;

            // Zaustavi servis pre ažuriranja
            StopService();

            // čekaj da se servis potpuno zaustavi
            Log.Information("Čekam da se Backup Monitor servis potpuno zaustavi...");
            // A stop that takes longer than 120 seconds throws. The outer catch logs it and the
            // files stay unchanged; the watchdog may start the service again once IsBusy is
            // cleared.
            await WaitForServiceStatusAsync(ServiceName, ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(120));
            Log.Information("✅ Backup Monitor Servis je zaustavljen.");


            // Ekstraktuj novi paket u privremeni folder
            var tempExtract = Path.Combine(Path.GetTempPath(), $"OBLEBEX_Update_{Guid.NewGuid():N}");
            // The N format gives a 32-character hex Guid without hyphens, which makes each
            // extraction folder unique.
            Directory.CreateDirectory(tempExtract);

            Log.Information("Raspakujem {ZipPath} u privremeni folder {Temp}", zipPath, tempExtract);
            using (var fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var zip = new ZipArchive(fs, ZipArchiveMode.Read))
            {
                // Entries are extracted relative to tempExtract; overwriteFiles matters only if
                // the archive holds the same path twice.
                zip.ExtractToDirectory(tempExtract, overwriteFiles: true);
            }

            // Enumeracija "novog" sadržaja da znamo šta je sve validno
            var newFiles = Directory
                .GetFiles(tempExtract, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(tempExtract, f))
                .ToHashSet(StringComparer.OrdinalIgnoreCase);

            // Set by any failed delete or copy; the update still finishes and the service is
            // started with whatever files are in place.
            bool hadErrors = false;

            // 1) Ukloni zastarele fajlove iz produkcionog foldera (sve osim appsettings*)
            foreach (var existing in Directory.GetFiles(updatePath, "*", SearchOption.AllDirectories))
            {
                // Relative paths are compared case-insensitively against the package set, so
                // bin\Lib.dll in the service folder matches bin\lib.dll in the zip and is kept.
                var rel = Path.GetRelativePath(updatePath, existing);
                var fileName = Path.GetFileName(existing);

                // Ne diraj konfiguraciju
                if (fileName.StartsWith("appsettings", StringComparison.OrdinalIgnoreCase))
                    continue;

                // Obriši samo ono što ne postoji u novom paketu
                if (!newFiles.Contains(rel))
                {
                    // Each stale file gets up to 15 seconds of retries; only files are removed,
                    // and emptied folders remain.
                    var deleted = await TryDeleteFileWithRetryAsync(existing, TimeSpan.FromSeconds(15));
                    if (!deleted)
                    {
                        Log.Warning("Neuspešno brisanje zastarelog fajla (preskačem): {File}", existing);
                        hadErrors = true;
                    }
                }
            }

            // 2) Prekopiraj sve iz novog paketa preko postojećih, uz retry-je za lock/ACL
            foreach (var rel in newFiles)
            {
                var src = Path.Combine(tempExtract, rel);
                // The package's relative layout is mirrored under the service directory.
                var dst = Path.Combine(updatePath, rel);

                // osiguraj folder za zapis
                Directory.CreateDirectory(Path.GetDirectoryName(dst)!);

                // Ne prepisuj postojeću appsettings (čuva prilagođavanja)
                if (Path.GetFileName(dst).StartsWith("appsettings", StringComparison.OrdinalIgnoreCase)
                    && File.Exists(dst))
                    continue;

                // Each file gets up to 20 seconds of retries; a failure is recorded and copying
                // continues with the remaining files.
                var ok = await TryReplaceFileWithRetryAsync(src, dst, TimeSpan.FromSeconds(20));
                if (!ok)
                {
                    Log.Error("Neuspešno prepisivanje fajla: {Dst}", dst);
                    hadErrors = true;
                }
            }

            // Očisti privremeni folder
            try { Directory.Delete(tempExtract, recursive: true); } catch { /* nije kritično */ }

            if (hadErrors)
                Log.Warning("Ažuriranje je završeno sa greškama. Pokušaću da pokrenem servis sa trenutnim stanjem fajlova.");
            else
                Log.Information("✅ Ažuriranje za Backup Monitor Servis je uspešno pripremljeno.");

            // Pokreni servis nazad 
            StartService();

            // čekaj da se servis potpuno pokrene
            await WaitForServiceStatusAsync(ServiceName, ServiceControllerStatus.Running, TimeSpan.FromSeconds(120));

            // Reached only if Running was reported within 120 seconds; a timeout goes to the catch
            // instead.
            Log.Information("✅ Backup Monitor Servis je ponovo pokrenut.");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Greška prilikom updater-a za Backup Monitor Servis.");
        }
        finally
        {
            // Cleared on every exit path, including the early returns that never set it.
            IsBusy = false;
            _ops.Release();
        }
    }
    /// <summary>
    /// Attempts StartAsync up to five times, waiting 2, 4, 8, 16 and then 30 seconds after each
    /// failure, since doubling is capped at 30. A cancelled token ends the loop early. Failure
    /// after the fifth attempt is only logged, and the connection stays unstarted.
    /// </summary>
    private async Task TryStartWithRetry(CancellationToken ct)
    {
        if (_connection is null) return;

        var delay = TimeSpan.FromSeconds(2);
        for (int attempt = 1; attempt <= 5 && !ct.IsCancellationRequested; attempt++)
        {
            try
            {
                await _connection.StartAsync(ct);
                Log.Information("SignalR connected.");
                return;
            }
            catch (Exception ex)
            {
                Log.Warning($"Neuspešan pokušaj povezivanja na SignalR (pokušaj {attempt}): {ex.Message}");
                // Cancellation during the wait is swallowed so that the for condition sees it and
                // exits without throwing.
                try { await Task.Delay(delay, ct); } catch { }
                delay = TimeSpan.FromSeconds(Math.Min(delay.TotalSeconds * 2, 30)); // exponential backoff
            }
        }
        Log.Error("SignalR start nije uspeo nakon više pokušaja.");
    }

    // --- POMOĆNA METODA: Čeka da servis dostigne specifičan status ---
    private async Task WaitForServiceStatusAsync(
        string serviceName,
        ServiceControllerStatus desiredStatus,
        TimeSpan timeout)
    {
        // Returns at once if the status already holds; otherwise throws
        // System.ServiceProcess.TimeoutException when the status is not reached within timeout. It
        // uses its own controller, so the caller's cached status is not affected.
        using var controller = new ServiceController(serviceName);

        var stopwatch = Stopwatch.StartNew();

        // Osveži stanje, ali NE vraćaj se na Running/Stopped ako je servis u prelaznom stanju (Pending)
        // jer bi to skratilo čekanje i dovelo do lažnog timeout-a.
        controller.Refresh();
        if (controller.Status == desiredStatus) return;

        // Maps the target to its transition state, for example Stopped to StopPending. Any other
        // target maps to itself and therefore never takes the blocking branch below.
        var pendingStatus = desiredStatus switch
        {
            ServiceControllerStatus.Running => ServiceControllerStatus.StartPending,
            ServiceControllerStatus.Stopped => ServiceControllerStatus.StopPending,
            ServiceControllerStatus.Paused => ServiceControllerStatus.PausePending,
            _ => desiredStatus
        };

        // Koristi WaitForStatus sa malim intervalima (umesto Sleep-a) i čuvaj deadline
        while (controller.Status != desiredStatus)
        {
            // Checked at the top of each pass, so time spent in the last 500 ms delay counts
            // toward the budget.
            if (stopwatch.Elapsed > timeout)
                throw new System.ServiceProcess.TimeoutException(
                    $"Servis '{serviceName}' nije dostigao status '{desiredStatus}' u datom vremenu ({timeout.TotalSeconds}s). " +
                    $"Trenutni status: {controller.Status}");

            // Ako je u pending stanju, pokušaj da pričekaš TAČNO traženi status, ali samo za preostalo vreme.
            if (controller.Status == pendingStatus)
            {
                try
                {
                    // Blocks the thread for at most the remaining time; for example, a 90-second
                    // budget with 12 seconds elapsed allows 78 seconds. A status other than the
                    // pending one keeps polling instead.
                    controller.WaitForStatus(desiredStatus, timeout - stopwatch.Elapsed);
                    return;
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    throw new System.ServiceProcess.TimeoutException(
                        $"Servis '{serviceName}' je ostao u '{controller.Status}' i nije stigao do '{desiredStatus}' na vreme.");
                }
            }

            // Kratku malu pauzu da ne hammer-uje SCM, ali brzo se vraća u loop.
            await Task.Delay(500);
            // Without Refresh, the controller keeps returning the status cached at the previous
            // read, and the loop would never see a change.
            controller.Refresh();
        }
    }

    /// <summary>
    /// Returns the directory that contains the service's executable, not the executable itself, or
    /// null when WMI has no usable entry or the query fails.
    /// </summary>
    private string? GetServiceExecutablePath(string serviceName)
    {
        try
        {
            // Backslashes and single quotes are escaped so the name stays inside the quoted WQL
            // literal; the other WMI queries use the same escaping.
            var safeName = serviceName.Replace("\\", "\\\\").Replace("'", "\\'");
            using var searcher = new ManagementObjectSearcher($"SELECT * FROM Win32_Service WHERE Name = '{safeName}'");
            foreach (ManagementObject service in searcher.Get())
            {
                string? rawPath = service["PathName"]?.ToString();

                if (string.IsNullOrWhiteSpace(rawPath))
                {
                    Log.Warning("PathName je prazan za servis: {ServiceName}", serviceName);
                    continue;
                }

                // Log originalne putanje za analizu
                Log.Debug("PathName servisa {ServiceName}: {RawPath}", serviceName, rawPath);

                string executablePath;

                // PathName may carry arguments after the executable. A quoted form such as
                // "C:\app\svc.exe" -k yields C:\app\svc.exe, and an unquoted C:\app\svc.exe -k is
                // cut after the first .exe by the lazy match.
                if (rawPath.StartsWith("\""))
                {
                    // Ekstrahuj putanju između dvostrukih navodnika
                    var endQuoteIndex = rawPath.IndexOf("\"", 1);
                    // If there is no closing quote, the quotes are just trimmed from both ends of
                    // the whole string.
                    executablePath = endQuoteIndex > 1
                        ? rawPath.Substring(1, endQuoteIndex - 1)
                        : rawPath.Trim('"');
                }
                else
                {
                    // Uzmi sve do prvog ".exe"
                    var match = Regex.Match(rawPath, @"^.*?\.exe", RegexOptions.IgnoreCase);
                    executablePath = match.Success ? match.Value : rawPath;
                }

                // A path that does not exist is logged, and the next matching WMI row, if any, is
                // tried.
                if (File.Exists(executablePath))
                {
                    return Path.GetDirectoryName(executablePath);
                }

                Log.Warning("Izvršna datoteka ne postoji: {Path}", executablePath);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Greška prilikom dobijanja putanje servisa {ServiceName}.", serviceName);
        }

        return null;
    }


    private static string NormalizeVersion(string? input)
    {
        if (string.IsNullOrWhiteSpace(input))
            return "0.0.0";

        // At most four numeric parts are matched, and a fourth part is dropped below.
        var m = Regex.Match(input, @"\d+(\.\d+){0,3}");
        if (!m.Success)
            return "0.0.0";

        var parts = m.Value.Split('.', StringSplitOptions.RemoveEmptyEntries);

        var major = parts.Length > 0 ? parts[0] : "0";
        var minor = parts.Length > 1 ? parts[1] : "0";
        var patch = parts.Length > 2 ? parts[2] : "0";
        return $"{major}.{minor}.{patch}";
    }

    /// <summary>
    /// Runs one control action while holding _ops and releases it even if the action throws.
    /// Callers wait, without a timeout, for any running operation to finish.
    /// </summary>
    private async Task ExecuteSerializedAsync(Func<Task> action)
    {
        await _ops.WaitAsync();
        try
        {
            await action();
        }
        finally
        {
            _ops.Release();
        }
    }

    /// <summary>
    /// Any failure reading the current Windows identity counts as not administrator.
    /// </summary>
    private static bool IsAdministrator()
    {
        try
        {
            using var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Deletes a file, retrying every 500 ms on access or I/O errors until timeout; a file that is
    /// already gone counts as success. Other exception types are not caught and reach the caller.
    /// </summary>
    private static async Task<bool> TryDeleteFileWithRetryAsync(string path, TimeSpan timeout)
    {
        var sw = Stopwatch.StartNew();
        int delayMs = 500;

        while (true)
        {
            try
            {
                // Checked on every pass, so a file removed by someone else during the retries ends
                // the loop with success.
                if (!File.Exists(path))
                    return true;

                // The read-only attribute is cleared first, because both the read-write open and
                // File.Delete throw UnauthorizedAccessException on read-only files.
                try { File.SetAttributes(path, FileAttributes.Normal); } catch { }

                // Attempt exclusive open to ensure no lock
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // opened exclusively - just close it
                }

                // Reached only after the exclusive open succeeded, meaning no other handle to the
                // file was open at that moment.
                File.Delete(path);
                return true;
            }
            catch (UnauthorizedAccessException uaex)
            {
                // The timeout is checked only after a failure, so at least one attempt is always
                // made, even with a zero timeout.
                if (sw.Elapsed > timeout)
                {
                    Log.Warning(uaex, "UnauthorizedAccess pri brisanju fajla: {Path}", path);
                    return false;
                }
            }
            catch (IOException ioex)
            {
                if (sw.Elapsed > timeout)
                {
                    Log.Warning(ioex, "IO greška pri brisanju fajla: {Path}", path);
                    return false;
                }
            }

            await Task.Delay(delayMs);
        }
    }

    /// <summary>
    /// Copies src over dst, retrying every 500 ms until timeout. When access is denied, dst is
    /// first deleted with its own 5-second budget, and if that works the copy is retried at once
    /// without a delay; I/O errors just retry. Returns false after the timeout, and other exception
    /// types reach the caller.
    /// </summary>
    private static async Task<bool> TryReplaceFileWithRetryAsync(string src, string dst, TimeSpan timeout)
    {
        var sw = Stopwatch.StartNew();
        int delayMs = 500;
        while (true)
        {
            try
            {
                if (File.Exists(dst))
                {
                    // Clears read-only so the overwrite in File.Copy is not refused because of
                    // that attribute.
                    try { File.SetAttributes(dst, FileAttributes.Normal); } catch { }
                }

                Directory.CreateDirectory(Path.GetDirectoryName(dst)!);
                File.Copy(src, dst, overwrite: true);
                return true;
            }
            catch (UnauthorizedAccessException uaex)
            {
                try
                {
                    if (File.Exists(dst))
                    {
                        var deleted = await TryDeleteFileWithRetryAsync(dst, TimeSpan.FromSeconds(5));
                        if (!deleted)
                        {
                            if (sw.Elapsed > timeout)
                            {
                                Log.Warning(uaex, "UnauthorizedAccess pri zameni fajla: {Dst}", dst);
                                return false;
                            }
                        }
                        else
                        {
                            // Skips both the timeout check and the delay, so a successful delete
                            // leads straight into another copy attempt.
                            continue;
                        }
                    }
                }
                catch { }

                // Errors thrown by the delete attempt are swallowed above; the overall timeout
                // still bounds the loop.
                if (sw.Elapsed > timeout) return false;
            }
            catch (IOException)
            {
                if (sw.Elapsed > timeout) return false;
            }

            await Task.Delay(delayMs);
        }
    }

    /// <summary>
    /// Returns true only when WMI reports StartMode Disabled. A missing service or a failed query
    /// returns false, so callers go on and try the service.
    /// </summary>
    private static bool IsServiceDisabled(string serviceName)
    {
        try
        {
            var safeName = serviceName.Replace("\\", "\\\\").Replace("'", "\\'");
            using var searcher = new ManagementObjectSearcher($"SELECT StartMode FROM Win32_Service WHERE Name = '{safeName}'");
            foreach (ManagementObject service in searcher.Get())
            {
                var startMode = service["StartMode"]?.ToString();
                if (!string.IsNullOrWhiteSpace(startMode) &&
                    startMode.Equals("Disabled", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "Ne mogu da proverim StartMode za servis {ServiceName}.", serviceName);
        }

        return false;
    }

    /// <summary>
    /// Kills the process tree behind the service's WMI ProcessId, then waits up to 15 seconds for
    /// Stopped; true means Stopped was reached. A ProcessId of 0, a missing service or a failed
    /// query returns false without killing anything.
    /// </summary>
    private async Task<bool> TryForceKillServiceProcessAsync(string serviceName, TimeSpan waitAfterKill)
    {
        try
        {
            var safeName = serviceName.Replace("\\", "\\\\").Replace("'", "\\'");
            using var searcher = new ManagementObjectSearcher($"SELECT ProcessId FROM Win32_Service WHERE Name = '{safeName}'");
            foreach (ManagementObject service in searcher.Get())
            {
                var procIdObj = service["ProcessId"];
                // WMI reports ProcessId as an unsigned integer, and a value of 0 is skipped.
                if (procIdObj is uint pid && pid > 0)
                {
                    try
                    {
                        using var proc = Process.GetProcessById((int)pid);
                        Log.Warning("Prisilno ubijam proces servisa {Service} (PID={Pid}) jer se nije ugasio na vreme.", serviceName, pid);
                        proc.Kill(entireProcessTree: true);
                        // waitAfterKill is clamped to the int range for WaitForExit; for example,
                        // 15 seconds becomes 15000 ms.
                        proc.WaitForExit((int)Math.Min(waitAfterKill.TotalMilliseconds, int.MaxValue));
                    }
                    catch (ArgumentException)
                    {
                        // proces već ne postoji
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, "Neuspešno prisilno gašenje procesa PID={Pid}.", pid);
                    }

                    // Sačekaj da se servis stvarno zaustavi nakon kill-a
                    try
                    {
                        // The Stopped check runs even if the kill failed, so a service that exits
                        // on its own still counts as success.
                        await WaitForServiceStatusAsync(serviceName, ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(15));
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Debug(ex, "Greška pri pribavljanju PID-a za servis {Service}.", serviceName);
        }

        return false;
    }
    /// <summary>
    /// Walks the exception and its inner exceptions. Any WebSocketException, or a socket
    /// ConnectionReset either direct or inside an IOException, marks the drop as expected. Null,
    /// including a Closed event with no error, returns false.
    /// </summary>
    private static bool IsExpectedNetworkDisconnect(Exception? ex)
    {
        // SignalR može da izleti sa inner exception-ima (WebSocketException/SocketException/IOException)
        // u normalnim situacijama (npr. privremeni stop servisa / network hiccup).
        while (ex is not null)
        {
            if (ex is System.Net.WebSockets.WebSocketException)
                return true;

            // Both the SocketError enum and the raw ErrorCode are compared, so a reset is
            // recognized through either property.
            if (ex is IOException ioex && ioex.InnerException is SocketException soex)
            {
                // 10054: Connection was forcibly closed by the remote host
                if (soex.SocketErrorCode == SocketError.ConnectionReset || soex.ErrorCode == (int)SocketError.ConnectionReset)
                    return true;
            }

            if (ex is SocketException soex2)
            {
                if (soex2.SocketErrorCode == SocketError.ConnectionReset || soex2.ErrorCode == (int)SocketError.ConnectionReset)
                    return true;
            }

            // Moves one level down the chain until no inner exception remains.
            ex = ex.InnerException;
        }

        return false;
    }
}
