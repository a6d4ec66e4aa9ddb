/*
 * Exercises the services behind the settings page (configurations, FTP servers, hub, other
 * settings and backup plans) on a ServiceFactory host. Each test checks the SQLite rows and the
 * static Globalne lists that those services keep in step. Through the class fixture, all tests
 * share one database, so rows from earlier tests remain and each test uses labels of its own. The
 * FTP connection test needs the local FTP server on port 2121.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace BackupMonitor.Tests;

/// <summary>
/// The services behind the settings page, resolved as the running service resolves them.
/// Needs the local FTP server of .ci/run on 127.0.0.1:2121 (user test, password test).
/// </summary>
public class SettingsTests : IClassFixture<ServiceFactory>
{
    private readonly IServiceProvider _services;

    public SettingsTests(ServiceFactory factory)
    {
        // CreateClient builds and starts the host before Services is used.
        factory.CreateClient();
        _services = factory.Services.CreateScope().ServiceProvider;
    }

    private T Get<T>() where T : notnull => _services.GetRequiredService<T>();

    [Fact]
    public async Task Configurations_AddRejectsDuplicates_UpdateAndDeleteReachGlobalne()
    {
        var configurations = Get<IConfigurationService>();
        // Added with surrounding spaces; the next check's duplicate, "Hotel A", is refused, so
        // labels are compared after trimming.
        var added = await configurations.AddConnection(new ConfigurationModel { Label = " Hotel A ", IsActive = true });
        Assert.True(added.Id > 0);
        // No key was given, so one is assigned on add.
        Assert.NotNull(added.ClientKey);
        // A duplicate comes back with Id 0 instead of throwing.
        Assert.Equal(0, (await configurations.AddConnection(new ConfigurationModel { Label = "Hotel A" })).Id);

        added.Label = "Hotel B";
        await configurations.UpdateConfigurations(added);
        Assert.Contains(Globalne.Configurations, c => c.Label == "Hotel B");

        var second = await configurations.AddConnection(new ConfigurationModel { Label = "Hotel C" });
        // Deleting id 1 returns false, while the row just added can be deleted.
        Assert.False(await configurations.DeleteConfigurationAsync(1));
        Assert.True(await configurations.DeleteConfigurationAsync(second.Id));
        Assert.DoesNotContain(Globalne.Configurations, c => c.Id == second.Id);
    }

    [Fact]
    public async Task FtpServers_StoreEncrypted_KeepUnchangedPassword_RefuseProtectedDelete()
    {
        var ftp = Get<IFtpService>();
        var encryption = Get<IEncryptionService>();
        var id = await ftp.AddServerAsync(new FtpModel { Name = "Lokalni", Address = "127.0.0.1", Username = "test", Password = "test" });

        var stored = (await ftp.GetAllServersAsync()).Single(f => f.Id == id);
        // Stored encrypted; decrypting yields the plain password.
        Assert.Equal("test", encryption.Decrypt(stored.Password));
        // No port was given, so the stored port is 21.
        Assert.Equal(21, stored.Port);
        var cipher = stored.Password;

        await ftp.UpdateServerAsync(new FtpModel { Id = id, Name = "Lokalni 2", Address = "127.0.0.1", Port = 2121, Username = "test", Password = "test", EnableDelete = true });
        // Updating with the same plain password keeps the stored ciphertext instead of encrypting
        // it again.
        Assert.Equal(cipher, Globalne.FtpServers.Single(f => f.Id == id).Password);

        // For FTP servers, id 1 throws InvalidOperationException rather than returning false.
        await Assert.ThrowsAsync<InvalidOperationException>(() => ftp.DeleteServerAsync(1));
        await ftp.DeleteServerAsync(id);
        Assert.DoesNotContain(Globalne.FtpServers, f => f.Id == id);
    }

    [Fact]
    public async Task FtpConnectionTest_AcceptsRightAndReportsWrongPassword()
    {
        var ftp = Get<IFtpService>();

        // A successful test returns true with a null message.
        Assert.Equal((true, null), await ftp.TestFtpConnectionAsync("127.0.0.1", 2121, "test", "test", ""));
        var (ok, message) = await ftp.TestFtpConnectionAsync("127.0.0.1", 2121, "test", "pogresna", "");
        Assert.False(ok);
        Assert.False(string.IsNullOrWhiteSpace(message));
    }

    [Fact]
    public async Task HubAndOstalo_KeepASingleRow()
    {
        var hub = Get<IHubService>();
        await hub.UpsertAsync(new HubModel { HubAddress = " http://127.0.0.1 ", HubName = "hub", HubPort = 5200, KoristiPort = true });
        // An upsert without an id overwrites the single existing row.
        var saved = await hub.UpsertAsync(new HubModel { HubAddress = "http://localhost", HubName = "hub2" });
        Assert.Equal("http://localhost", Globalne.Hub.HubAddress);

        var ostalo = Get<IOstaloService>();
        await ostalo.UpsertAsync(new OstaloModel { DatabaseUsername = "SYSDBA", DatabasePassword = "x", DatabasePort = 3051, GbakPath = "/usr/bin/gbak" });

        var db = Get<AppDbContext>();
        // SingleAsync fails if either upsert added a second row.
        Assert.Equal(saved!.Id, (await db.Hubs.SingleAsync()).Id);
        Assert.Equal(3051, (await db.Ostalo.SingleAsync()).DatabasePort);
    }

    [Fact]
    public async Task BackupPlan_CreateUpdateDelete_KeepsTimesAndFtpLinks()
    {
        var plans = Get<IBackupConfigService>();
        var config = await Get<IConfigurationService>().AddConnection(new ConfigurationModel { Label = "Plan" });
        var created = await plans.CreateAsync(new BackupModel
        {
            ConfigurationID = config.Id,
            KoristiFtp = true,
            RemoteFolder = "bekap",
            Times = new() { new() { Time = new TimeOnly(14, 0) }, new() { Time = new TimeOnly(2, 0) }, new() { Time = new TimeOnly(2, 0) } },
            Ftps = new() { new() { FtpId = 1 }, new() { FtpId = 2 } }
        });
        // "bekap" is stored as "/bekap/".
        Assert.Equal("/bekap/", created.RemoteFolder);
        // The duplicate 02:00 is dropped, leaving two times.
        Assert.Equal(2, created.Times.Count);
        // A second plan for the same configuration is refused.
        await Assert.ThrowsAsync<InvalidOperationException>(() => plans.CreateAsync(new BackupModel { ConfigurationID = config.Id }));

        created.Times = new() { new() { Time = new TimeOnly(14, 0) }, new() { Time = new TimeOnly(20, 0) } };
        created.KoristiFtp = false;
        // The times are replaced as a whole, and turning KoristiFtp off clears the FTP links.
        var updated = await plans.UpdateAsync(created);
        Assert.Equal(new[] { new TimeOnly(14, 0), new TimeOnly(20, 0) }, updated.Times.Select(t => t.Time).Order());
        Assert.Empty(updated.Ftps!);

        await plans.DeleteAsync(created.Id);
        var db = Get<AppDbContext>();
        Assert.Null(await plans.GetBackupForConfigurationAsync(config.Id));
        // Deleting the plan also removes its times.
        Assert.False(await db.BackupTimes.AnyAsync(t => t.BackupId == created.Id));
    }
}
