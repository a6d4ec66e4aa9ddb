/*
 * Runs real backups through the service's IBackupScheduler inside a ServiceFactory host. Each test
 * stores a connection and a plan through the same services the settings page uses. It then
 * triggers the plan, waits until the scheduler reports it idle, and checks the single
 * BackupHistories row and the files in a per-instance temporary folder. The tests cover a Firebird
 * dump via gbak with zip rotation and FTP upload, a SQL dump of a SQLite file, and a run that
 * fails and records the failure in the static GlobalneProgress table.
 */
using System.IO.Compression;
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using FirebirdSql.Data.FirebirdClient;
using FluentFTP;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace BackupMonitor.Tests;

/// <summary>
/// Runs through the service's own scheduler. Needs the local Firebird server (SYSDBA/masterkey on
/// localhost:3050) and FTP server (127.0.0.1:2121, test/test) that .ci/run starts.
/// </summary>
public class BackupTests : IClassFixture<ServiceFactory>
{
    private readonly IServiceProvider _services;
    private readonly IBackupScheduler _scheduler;
    private readonly string _folder = Directory.CreateTempSubdirectory("bm-backup-").FullName;

    public BackupTests(ServiceFactory factory)
    {
        // CreateClient builds and starts the host, so Services and the hosted scheduler exist
        // before use.
        factory.CreateClient();
        // Gives this instance a scope of its own for scoped services such as AppDbContext.
        _services = factory.Services.CreateScope().ServiceProvider;
        _scheduler = factory.Services.GetRequiredService<IBackupScheduler>();
        // Globalne is static, so the path is set again on each construction.
        Globalne.Ostalo.GbakPath = "/usr/bin/gbak";
    }

    private async Task<BackupModel> PlanAsync(string database, Action<BackupModel>? change = null)
    {
        // The label is prefixed with the unique folder name, since an existing label is refused
        // (SettingsTests shows a duplicate comes back with Id 0).
        var config = await _services.GetRequiredService<IConfigurationService>().AddConnection(new ConfigurationModel
        {
            Label = Path.GetFileName(_folder) + database, HotelierDatabase = Path.Combine(_folder, database), BackupFolder = _folder, IsActive = true
        });
        // With BrojKopija at 2, the Firebird test expects exactly two zips left after rotation.
        var plan = new BackupModel { ConfigurationID = config.Id, Enabled = true, BrojKopija = 2, Times = new(), Ftps = new() };
        // Runs before CreateAsync, so tests can add FTP targets or an extra database to the stored
        // plan.
        change?.Invoke(plan);
        return await _services.GetRequiredService<IBackupConfigService>().CreateAsync(plan);
    }

    private async Task<BackupHistoryModel> RunAsync(BackupModel plan)
    {
        // TriggerNowAsync returns false while a plan runs or cools down, as the SQLite test shows.
        Assert.True(await _scheduler.TriggerNowAsync(plan.Id));
        // Up to 600 polls of 100 ms, about a minute. SingleAsync then fails unless exactly one
        // history row exists.
        for (var i = 0; i < 600 && _scheduler.IsRunning(plan.Id); i++) await Task.Delay(100);
        // AsNoTracking reads the row from the database rather than from an entity the scoped
        // context may already track.
        return await _services.GetRequiredService<AppDbContext>().BackupHistories.AsNoTracking().SingleAsync(h => h.BackupModelId == plan.Id);
    }

    private void CreateSqlite(string name)
    {
        // Pooling=False releases the file when the connection is disposed.
        using var connection = new SqliteConnection($"Data Source={Path.Combine(_folder, name)};Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = "CREATE TABLE sobe (id INTEGER); INSERT INTO sobe VALUES (101);";
        command.ExecuteNonQuery();
    }

    [Fact]
    public async Task Firebird_DumpsZipsRotatesAndUploads()
    {
        FbConnection.CreateDatabase($"DataSource=localhost;Port=3050;Database={Path.Combine(_folder, "HOTEL.FDB")};User=SYSDBA;Password=masterkey");
        // Two older zips named like backups, with last-write dates of 1 and 2 January 2020.
        foreach (var day in new[] { 1, 2 })
            File.SetLastWriteTimeUtc(File.Create(Path.Combine(_folder, $"HOTEL_0{day}_01_2020_00_00_00.zip")).Name, new DateTime(2020, 1, day));
        var ftpId = await _services.GetRequiredService<IFtpService>().AddServerAsync(new FtpModel { Name = "Lokalni", Address = "127.0.0.1", Port = 2121, Username = "test", Password = "test" });
        var plan = await PlanAsync("HOTEL.FDB", p => { p.KoristiFtp = true; p.RemoteFolder = "/bekap/"; p.Ftps!.Add(new() { FtpId = ftpId }); });

        var history = await RunAsync(plan);

        Assert.Equal("Success", history.Status);
        Assert.Matches(@"HOTEL_\d{2}_\d{2}_\d{4}_\d{2}_\d{2}_\d{2}\.zip$", history.LocalZipPath);
        using (var zip = ZipFile.OpenRead(history.LocalZipPath!))
            Assert.Equal("HOTEL.fbk", zip.Entries.Single().Name);
        // Only the 2 January zip and the new one remain: the oldest was removed.
        Assert.Equal(new[] { "HOTEL_02_01_2020_00_00_00.zip", Path.GetFileName(history.LocalZipPath!) },
            Directory.GetFiles(_folder, "*.zip").Select(Path.GetFileName).Order());
        // The intermediate .fbk is deleted once it has been zipped.
        Assert.False(File.Exists(Path.Combine(_folder, "HOTEL.fbk")));

        await using var ftp = new AsyncFtpClient("127.0.0.1", "test", "test", 2121);
        await ftp.Connect();
        Assert.True(await ftp.FileExists("/bekap/" + Path.GetFileName(history.LocalZipPath)));
    }

    [Fact]
    public async Task Sqlite_RunsOnceThenRefusesDuringRunAndCoolDown()
    {
        CreateSqlite("hotel.db");
        var plan = await PlanAsync("hotel.db");

        Assert.True(await _scheduler.TriggerNowAsync(plan.Id));
        // Already running as soon as the trigger returns, so the immediate second trigger at the
        // next line is refused.
        Assert.True(_scheduler.IsRunning(plan.Id));
        Assert.False(await _scheduler.TriggerNowAsync(plan.Id));
        for (var i = 0; i < 600 && _scheduler.IsRunning(plan.Id); i++) await Task.Delay(100);
        // Still refused after the run has ended, during the cool-down.
        Assert.False(await _scheduler.TriggerNowAsync(plan.Id));

        var history = await _services.GetRequiredService<AppDbContext>().BackupHistories.SingleAsync(h => h.BackupModelId == plan.Id);
        Assert.Equal("Success", history.Status);
        using var zip = ZipFile.OpenRead(history.LocalZipPath!);
        // The dump entry is named after the database file, with a .sql extension.
        using var dump = new StreamReader(zip.Entries.Single(e => e.Name == "hotel.sql").Open());
        Assert.Contains("INSERT INTO sobe VALUES(101);", await dump.ReadToEndAsync());
    }

    [Fact]
    public async Task MissingExtraDatabase_FailsTheRunWithHistoryRow()
    {
        CreateSqlite("glavna.db");
        // The extra database path does not exist, so the run must fail and still write a history
        // row.
        var plan = await PlanAsync("glavna.db", p => { p.DodajEnu = true; p.EnuPutanja = Path.Combine(_folder, "nema.db"); });

        var history = await RunAsync(plan);

        Assert.Equal("Failed", history.Status);
        Assert.False(string.IsNullOrEmpty(history.Error));
        // GlobalneProgress is keyed by the plan's label; the step keyed "enu" must end in Error.
        Assert.Equal(GlobalneProgress.StepState.Error, GlobalneProgress.ProgressByLabel[plan.Label!].Steps.Single(s => s.Key == "enu").State);
    }
}
