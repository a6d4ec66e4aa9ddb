using BackupMonitor.Data.Models;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Services;
using BackupMonitor.Stubs.CentralHub;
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
        public KestrelServiceFactory() => UseKestrel(5100);
    }

    private static readonly Guid KnownKey = Guid.NewGuid();
    private readonly KestrelServiceFactory _factory;
    private readonly IServiceProvider _services;
    private readonly WebApplication _hub = HubStub.Build(["--urls=http://127.0.0.1:0", $"--ClientKeys:0={KnownKey}", "--HubName=backuphub"]);

    public HubTests(KestrelServiceFactory factory)
    {
        _factory = factory;
        factory.StartServer();
        _services = factory.Services.CreateScope().ServiceProvider;
    }

    public async Task InitializeAsync()
    {
        await _hub.StartAsync();
        var port = new Uri(_hub.Urls.Single()).Port;
        await _services.GetRequiredService<IHubService>().UpsertAsync(new HubModel { HubAddress = "http://127.0.0.1", HubPort = port, KoristiPort = true, HubName = "backuphub", AutoReconnectDelay = 5 });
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
        var unknown = await configurations.AddConnection(new ConfigurationModel { Label = "Nepoznat", IsActive = true });
        var links = _factory.Services.GetRequiredService<SignalRHubService>();

        await links.InitializeConnectionAsync(known);
        await links.InitializeConnectionAsync(unknown);

        Assert.Equal(HubConnectionState.Connected, links.Connections.Single(c => c.Configuration.Id == known.Id).ConnectionState);
        Assert.DoesNotContain(links.Connections, c => c.Configuration.Id == unknown.Id);

        var plan = await _services.GetRequiredService<IBackupConfigService>().CreateAsync(new BackupModel { ConfigurationID = known.Id, Times = new() });
        await _services.GetRequiredService<IBackupNotifier>().NotifyStartedAsync(plan.Id, "HOTEL.FDB", DateTime.UtcNow, CancellationToken.None);
        await WaitUntil(() => BackupHub.Received.Any(e => e.Method == "BackupStarted" && e.ClientKey == KnownKey));
    }

    [Fact]
    public async Task AgentVersionReply_IsStoredInGlobalne()
    {
        await using var agent = new HubConnectionBuilder().WithUrl("http://localhost:5100/controlhub").Build();
        await agent.StartAsync();

        await WaitUntil(() =>
        {
            agent.InvokeAsync("SendMessageToControl", "agentversion@7.8.9").Wait();
            return Globalne.AgentVerzija == "7.8.9";
        });
    }
}
