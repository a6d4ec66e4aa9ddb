/*
 * Runs the service on Kestrel port 5100 next to a hub host on a free loopback port that accepts
 * only KnownKey as a client key. The constructor starts the service. InitializeAsync then starts
 * the hub, waits for the service's internal link, and saves the hub's address, so only links the
 * tests open reach it. Tests open per-configuration links through SignalRHubService, send backup
 * events and client info, and stop and restart links. They read what the hub received from the
 * static collections on BackupHub and HubStub. The class fixture shares one service across tests;
 * each test builds its own hub.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Services;
using BackupMonitor.Stubs.CentralHub;
using FirebirdSql.Data.FirebirdClient;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;

namespace BackupMonitor.Tests;

/// <summary>
/// The service on its real port 5100 (its internal link dials it there) against the central hub
/// stand-in on a free loopback port.
/// </summary>
public class HubTests : IClassFixture<HubTests.KestrelServiceFactory>, IAsyncLifetime
{
    public class KestrelServiceFactory : ServiceFactory
    {
        /// <summary>
        /// Kestrel on port 5100 replaces the in-memory test server, because the service's internal
        /// link dials that port.
        /// </summary>
        public KestrelServiceFactory() => UseKestrel(5100);
    }

    /// <summary>
    /// Static, so every hub built for a test instance accepts the same key.
    /// </summary>
    private static readonly Guid KnownKey = Guid.NewGuid();
    private readonly KestrelServiceFactory _factory;
    private readonly IServiceProvider _services;
    /// <summary>
    /// Port 0 picks a free port; ClientKeys:0 is the configuration array form, giving one allowed
    /// key.
    /// </summary>
    private readonly WebApplication _hub = HubStub.Build(["--urls=http://127.0.0.1:0", $"--ClientKeys:0={KnownKey}", "--HubName=backuphub"]);

    public HubTests(KestrelServiceFactory factory)
    {
        _factory = factory;
        // Brings Kestrel up now, so the internal link can connect before InitializeAsync waits for
        // it.
        factory.StartServer();
        _services = factory.Services.CreateScope().ServiceProvider;
    }

    public async Task InitializeAsync()
    {
        await _hub.StartAsync();
        var port = new Uri(_hub.Urls.Single()).Port;
        // The hub is set only after the service's own start-up has looked for it, so only the
        // tests open hub links.
        await WaitUntil(() => _factory.Services.GetRequiredService<InternalSignalRHubService>().InternalConnectionState == HubConnectionState.Connected);
        // Saved through IHubService, so both the stored row and the in-memory settings point at
        // the hub just started.
        await _services.GetRequiredService<IHubService>().UpsertAsync(new HubModel { HubAddress = "http://127.0.0.1", HubPort = port, KoristiPort = true, HubName = "backuphub", AutoReconnectDelay = 1 });
    }

    public async Task DisposeAsync() => await _hub.DisposeAsync();

    private static async Task WaitUntil(Func<bool> condition)
    {
        for (var i = 0; i < 100 && !condition(); i++) await Task.Delay(100);
        Assert.True(condition());
    }

    [Fact]
    public async Task HubLink_ConnectsKnownKey_RefusesUnknown_AndCarriesBackupEvents()
    {
        var configurations = _services.GetRequiredService<IConfigurationService>();
        var known = await configurations.AddConnection(new ConfigurationModel { Label = "Poznat", ClientKey = KnownKey, IsActive = true, BackupFolder = Path.GetTempPath() });
        // No ClientKey is given, so AddConnection generates one, and the hub does not list it.
        var unknown = await configurations.AddConnection(new ConfigurationModel { Label = "Nepoznat", IsActive = true });
        var links = _factory.Services.GetRequiredService<SignalRHubService>();

        await links.InitializeConnectionAsync(known);
        await links.InitializeConnectionAsync(unknown);

        Assert.Equal(HubConnectionState.Connected, links.Connections.Single(c => c.Configuration.Id == known.Id).ConnectionState);
        // A refused link is not kept in Connections at all.
        Assert.DoesNotContain(links.Connections, c => c.Configuration.Id == unknown.Id);

        var plan = await _services.GetRequiredService<IBackupConfigService>().CreateAsync(new BackupModel { ConfigurationID = known.Id, Times = new() });
        // Goes out over the known configuration's link; the hub records the method name together
        // with the sender's key.
        await _services.GetRequiredService<IBackupNotifier>().NotifyStartedAsync(plan.Id, "HOTEL.FDB", DateTime.UtcNow, CancellationToken.None);
        await WaitUntil(() => BackupHub.Received.Any(e => e.Method == "BackupStarted" && e.ClientKey == KnownKey));

        // A link stopped on purpose, from the dashboard or by label, is not restarted.
        var link = links.Connections.Single(c => c.Configuration.Id == known.Id);
        await links.StopAsync(link);
        // A link that reconnected on its own would show up within this wait.
        await Task.Delay(2500);
        Assert.DoesNotContain(KnownKey, BackupHub.Connected.Values);
        await links.StartAsync(link);
        await WaitUntil(() => BackupHub.Connected.Values.Contains(KnownKey));
        // Stopping by label must behave like stopping the link object.
        await links.StopConnectionAsync(known.Label!);
        await Task.Delay(2500);
        Assert.DoesNotContain(KnownKey, BackupHub.Connected.Values);
    }

    [Fact]
    public async Task ClientInfo_CarriesUnsentInvoicesAsValidJson()
    {
        var database = Path.Combine(Path.GetTempPath(), $"bm-hotel-{Guid.NewGuid():N}.fdb");
        var connectionString = $"DataSource=localhost;Port=3050;Database={database};User=SYSDBA;Password=masterkey";
        // The invoice row below holds CR/LF, a backslash and double quotes, which the JSON sent to
        // the hub must escape.
        FbConnection.CreateDatabase(connectionString);
        await using (var fb = new FbConnection(connectionString))
        {
            await fb.OpenAsync();
            foreach (var sql in new[]
            {
                "CREATE TABLE H_SOBE (AKTIVNA INTEGER, VIRTUELNA INTEGER)",
                "CREATE TABLE H_RACUNI_FISKAL_CG (VREME_IZDAVANJA TIMESTAMP, IZNOS_RACUNA NUMERIC(18,2), GRESKA VARCHAR(200), BROJ_RACUNA VARCHAR(20), GOST VARCHAR(100), SOBA VARCHAR(10), ID_TIPA_RACUNA INTEGER, POSLAT INTEGER)",
                "INSERT INTO H_SOBE VALUES (1, 0)",
                "INSERT INTO H_RACUNI_FISKAL_CG VALUES (CURRENT_TIMESTAMP, 12.5, 'Odbijeno:' || ASCII_CHAR(13) || ASCII_CHAR(10) || 'E1', '7\\2026', 'Marko \"Mare\"', '101', 1, 0)"
            })
                await new FbCommand(sql, fb).ExecuteNonQueryAsync();
        }
        var key = Guid.NewGuid();
        var config = await _services.GetRequiredService<IConfigurationService>().AddConnection(new ConfigurationModel { Label = "Fiskal", ClientKey = key, IsActive = true, HotelierDatabase = database, BackupFolder = Path.GetTempPath() });

        // Reads the database of the labelled configuration and sends client info, which HubStub
        // records under the client's key.
        await MyProc.UpdateClientsTableAsync(config.Label!);

        var info = HubStub.ClientInfos.Single(i => i.ClientId == key);
        // Counts the one H_SOBE row and the one invoice whose POSLAT is 0.
        Assert.Equal((1, 1), (info.BrojSoba, info.BrojNef));
        var racun = JsonDocument.Parse(info.JsonNef).RootElement.EnumerateArray().Single();
        // JsonNef must parse, and the backslash, quotes and CR/LF must come back unchanged; the
        // property names are used exactly as the service writes them.
        Assert.Equal(("7\\2026", "Marko \"Mare\"", "Odbijeno:\r\nE1"), (racun.GetProperty("broj računa").GetString(), racun.GetProperty("gost").GetString(), racun.GetProperty("greška").GetString()));
        // A two-part version gains a zero third part.
        Assert.Equal("1.2.0", MyProc.NormalizeVersionXyz("1.2"));
    }

    [Fact]
    public async Task InternalLink_StoppedOnPurpose_StaysDownUntilStarted()
    {
        var internalLink = _factory.Services.GetRequiredService<InternalSignalRHubService>();
        await WaitUntil(() => internalLink._internalHubConnection?.State == HubConnectionState.Connected);

        await internalLink.StopAsync();
        // Six seconds is enough for any automatic reconnect to have shown up; the link must still
        // be Disconnected.
        await Task.Delay(6000);
        Assert.Equal(HubConnectionState.Disconnected, internalLink._internalHubConnection.State);

        await internalLink.StartAsync();
        // Checked once, without polling: StartAsync returns only after the connection is up.
        Assert.Equal(HubConnectionState.Connected, internalLink._internalHubConnection.State);
    }

    [Fact]
    public async Task AgentVersionReply_IsStoredInGlobalne()
    {
        await using var agent = new HubConnectionBuilder().WithUrl("http://localhost:5100/controlhub").Build();
        await agent.StartAsync();

        await WaitUntil(() =>
        {
            // Re-sent on each poll, so one message sent too early cannot fail the test. Wait is
            // needed because the condition is synchronous.
            agent.InvokeAsync("SendMessageToControl", "agentversion@7.8.9").Wait();
            return Globalne.AgentVerzija == "7.8.9";
        });
    }
}
