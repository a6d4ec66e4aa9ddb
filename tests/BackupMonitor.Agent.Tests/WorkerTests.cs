/*
 * Hosts a SignalR ControlHub on a free loopback port, starts the agent's Worker in its own generic
 * host pointed at that port, and drives it through an admin hub connection that sends text
 * commands. Service state lives in a JSON file in a per-test temporary folder. Each test writes
 * that file first, sends a command, then polls either the file or the Worker's log lines, which
 * this class captures by acting as the Serilog sink. InitializeAsync must complete before any test
 * runs, because it redirects the service file and waits for the Worker to connect.
 */
using System.Collections.Concurrent;
using System.IO.Compression;
using System.ServiceProcess;
using BackupMonitor.Service.Hub;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace BackupMonitor.Agent.Tests;

/// <summary>
/// The agent's Worker in its own host, connected to the service's ControlHub, with the service
/// manager stand-in reading a services file of this test.
/// </summary>
public class WorkerTests : IAsyncLifetime, ILogEventSink
{
    /// <summary>
    /// Receives events from the Worker's threads, hence a concurrent queue; tests search it by
    /// substring.
    /// </summary>
    private readonly ConcurrentQueue<string> _log = new();
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder and service
    /// file.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("bm-agent-").FullName;
    private WebApplication _control = null!;
    private IHost _agent = null!;
    private HubConnection _admin = null!;

    /// <summary>
    /// RenderMessage fills in the template's values, so tests can match the final text.
    /// </summary>
    public void Emit(LogEvent logEvent) => _log.Enqueue(logEvent.RenderMessage());

    /// <summary>
    /// pathName is inserted into the JSON text unescaped, so callers must double backslashes
    /// themselves, as the update test does.
    /// </summary>
    private void Services(string oblebexStatus, string oblebexStartMode, string pathName = "") =>
        File.WriteAllText(ServiceManager.FilePath, $$"""
            {
              "OBLEBEX": { "Status": "{{oblebexStatus}}", "StartMode": "{{oblebexStartMode}}", "PathName": "{{pathName}}" },
              "HotelierServerService": { "Status": "Running" }
            }
            """);

    public async Task InitializeAsync()
    {
        // Set before the Worker starts, so every service lookup reads this test's file instead of
        // the one named in appsettings.json.
        ServiceManager.FilePath = Path.Combine(_dir, "services.json");
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(this).CreateLogger();

        // Port 0 lets Kestrel choose a free port; the real port is read back from Urls once
        // StartAsync has returned.
        var builder = WebApplication.CreateBuilder(["--urls=http://127.0.0.1:0"]);
        builder.Services.AddSignalR();
        _control = builder.Build();
        _control.MapHub<ControlHub>("/controlhub");
        await _control.StartAsync();
        var port = new Uri(_control.Urls.Single()).Port;

        var agent = Host.CreateApplicationBuilder();
        agent.Configuration["SignalRPort"] = port.ToString();
        agent.Services.AddHostedService<Worker>();
        _agent = agent.Build();
        await _agent.StartAsync();

        _admin = new HubConnectionBuilder().WithUrl($"http://127.0.0.1:{port}/controlhub").Build();
        await _admin.StartAsync();
        // Without this wait, a command could reach the hub before the Worker has joined it.
        await WaitUntil(() => _log.Contains("SignalR connected."));
    }

    public async Task DisposeAsync()
    {
        await _admin.DisposeAsync();
        await _agent.StopAsync();
        await _control.DisposeAsync();
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        // Polls every 100 ms for about 10 s, then checks once more, so a timeout surfaces as a
        // failed assertion.
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }

    private Task Send(string command) => _admin.InvokeAsync("SendMessageToControl", command);

    [Fact]
    public async Task Stop_StopsTheService()
    {
        Services("Running", "Auto");

        await Send("stop");

        // ServiceController.Stop writes the status back to the file, so reading the file confirms
        // the Worker acted.
        await WaitUntil(() => ServiceManager.Get("OBLEBEX").Status.ToString() == "Stopped");
    }

    [Fact]
    public async Task Restart_SkipsADisabledService()
    {
        // Starting a Disabled entry throws with Win32 error 1058, so the Worker has to skip it.
        Services("Stopped", "Disabled");

        await Send("restart");

        await WaitUntil(() => _log.Any(l => l.Contains("Disabled. Preskačem restart.")));
        // Still Stopped, so no start went through.
        Assert.Equal("Stopped", ServiceManager.Get("OBLEBEX").Status.ToString());
    }

    [Fact]
    public async Task Update_RefusesNonZip_ReplacesFilesKeepsAppsettingsAndStarts()
    {
        var app = Directory.CreateDirectory(Path.Combine(_dir, "app")).FullName;
        File.WriteAllText(Path.Combine(app, "BackupMonitor.Service.exe"), "old");
        File.WriteAllText(Path.Combine(app, "old.dll"), "old");
        File.WriteAllText(Path.Combine(app, "appsettings.json"), "local settings");
        // PathName points at the exe in this folder.
        Services("Running", "Auto", Path.Combine(app, "BackupMonitor.Service.exe").Replace("\\", "\\\\"));
        // On systems that don't treat backslash as a separator, this string names a single folder
        // under the working directory.
        var updates = Directory.CreateDirectory(@"C:\Program Files\Dorbenor NT\Update").FullName;
        // ZipFile.Open in Create mode fails if the file already exists, so any zip left by an
        // earlier run is removed first.
        File.Delete(Path.Combine(updates, "1.2.3.zip"));
        using (var zip = ZipFile.Open(Path.Combine(updates, "1.2.3.zip"), ZipArchiveMode.Create))
            foreach (var (name, text) in new[] { ("BackupMonitor.Service.exe", "new"), ("new.dll", "new"), ("appsettings.json", "shipped settings") })
                using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                    writer.Write(text);

        // A name without .zip must be refused before any file is touched.
        await Send("update@x.txt");
        await WaitUntil(() => _log.Any(l => l.Contains("Neispravan update fajl")));
        Assert.Equal("old", File.ReadAllText(Path.Combine(app, "BackupMonitor.Service.exe")));

        await Send("update@1.2.3.zip");
        await WaitUntil(() => _log.Any(l => l.Contains("Backup Monitor Servis je ponovo pokrenut")));
        // old.dll is gone and new.dll is present: the folder is replaced rather than merged, apart
        // from appsettings.json.
        Assert.Equal(new[] { "appsettings.json", "BackupMonitor.Service.exe", "new.dll" }, Directory.GetFiles(app).Select(Path.GetFileName).Order());
        Assert.Equal("new", File.ReadAllText(Path.Combine(app, "BackupMonitor.Service.exe")));
        // The local appsettings.json survives even though the zip ships its own copy.
        Assert.Equal("local settings", File.ReadAllText(Path.Combine(app, "appsettings.json")));
        Assert.Equal("Running", ServiceManager.Get("OBLEBEX").Status.ToString());
    }
}
