/*
 * Integration tests that start the service in process through ServiceFactory and check startup
 * seeding, the schema upgrade on an old database, the login flow and the encryption round trip.
 * Four tests share one fixture instance and so one seeded database. A test that changes the admin
 * user therefore puts the seeded password back before it ends.
 */
using System.Net;
using System.Text.RegularExpressions;
using BackupMonitor.Data.Utils;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace BackupMonitor.Tests;

public class StartAndLoginTests : IClassFixture<ServiceFactory>
{
    private readonly ServiceFactory _factory;

    public StartAndLoginTests(ServiceFactory factory) => _factory = factory;

    /// <summary>
    /// Loads the login page first so the POST can carry the antiforgery token scraped from its
    /// hidden input. The same client sends both requests, so cookies set by the GET go along with
    /// the POST.
    /// </summary>
    private async Task<HttpResponseMessage> LogInAsync(HttpClient client, string password)
    {
        var form = await client.GetStringAsync("/login");
        var token = Regex.Match(form, "name=\"__RequestVerificationToken\" value=\"([^\"]+)\"").Groups[1].Value;
        return await client.PostAsync("/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["_handler"] = "loginForm",
            ["__RequestVerificationToken"] = token,
            ["Input.Korisnik"] = "admin",
            ["Input.Lozinka"] = password
        }));
    }

    [Fact]
    public async Task Start_CreatesSeededDatabaseAndFillsGlobalne()
    {
        // Creating a client starts the host, which runs the startup that creates the database and
        // fills Globalne. The client itself is not used.
        _factory.CreateClient();

        Assert.True(File.Exists(_factory.DatabasePath));
        Assert.Equal("SYSDBA", Globalne.Ostalo.DatabaseUsername);
        Assert.Equal(new[] { 1, 2, 3 }, Globalne.FtpServers.Select(f => f.Id));
    }

    [Fact]
    public async Task Login_WithSeededPassword_ReachesDashboard()
    {
        // With redirects off, the test sees the redirect from a successful login directly, and the
        // client keeps the login cookie for the dashboard request.
        var client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        var response = await LogInAsync(client, "<ADMIN_PASSWORD>");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);

        var dashboard = await client.GetAsync("/");
        Assert.Equal(HttpStatusCode.OK, dashboard.StatusCode);
        Assert.Contains("Podešavanja", await dashboard.Content.ReadAsStringAsync());
    }

    [Fact]
    public void Start_UpgradesAnOldBackupTimesTable()
    {
        var path = Path.Combine(Path.GetTempPath(), $"bm-old-{Guid.NewGuid():N}.db");
        // The first factory builds a fresh seeded database at the temp path and is disposed before
        // the file is changed.
        using (var old = new ServiceFactory { DatabasePath = path }) old.CreateClient();
        // Pooling=False makes disposal really close the file before the second factory opens it.
        using (var connection = new SqliteConnection($"Data Source={path};Pooling=False"))
        {
            connection.Open();
            using var command = connection.CreateCommand();
            // Adds a column the current schema lacks and empties Status, so the next startup meets
            // an older-looking database.
            command.CommandText = "ALTER TABLE BackupTimes ADD COLUMN BackupModelId INTEGER; DELETE FROM Status;";
            command.ExecuteNonQuery();
        }

        using var upgraded = new ServiceFactory { DatabasePath = path };
        upgraded.CreateClient();

        var db = upgraded.Services.CreateScope().ServiceProvider.GetRequiredService<AppDbContext>();
        // SqlQueryRaw for a scalar type expects the column aliased as Value.
        Assert.DoesNotContain("BackupModelId", db.Database.SqlQueryRaw<string>("SELECT name AS Value FROM pragma_table_info('BackupTimes')").ToList());
        Assert.Equal(1, db.Status.Single().VerzijaBaze);
    }

    [Fact]
    public async Task Login_PasswordStoredEncrypted_LogsInAndIsStoredAsHash()
    {
        var db = _factory.Services.CreateScope().ServiceProvider.GetRequiredService<AppDbContext>();
        var admin = db.Users.Single(u => u.Username == "admin");
        var seeded = admin.Password;
        Assert.True(new PasswordHasher().Verify(seeded, "<ADMIN_PASSWORD>"));
        // Stores the password encrypted instead of hashed. Login must still accept it and save it
        // back as a hash.
        admin.Password = new EncryptionService().Encrypt("stara");
        await db.SaveChangesAsync();

        var response = await LogInAsync(_factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false }), "stara");

        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        // AsNoTracking reads the row from the database rather than the tracked admin entity, which
        // still holds the encrypted value.
        var stored = await db.Users.AsNoTracking().SingleAsync(u => u.Username == "admin");
        Assert.True(new PasswordHasher().Verify(stored.Password, "stara"));
        admin.Password = seeded;
        db.Entry(admin).State = EntityState.Modified;
        await db.SaveChangesAsync();
    }

    [Fact]
    public async Task Login_WithWrongPassword_StaysOnLoginWithMessage()
    {
        var client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        var response = await LogInAsync(client, "pogresna");

        Assert.Contains("Pogrešna lozinka!", WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync()));
        // A failed login sets no login cookie, so the dashboard still answers with a redirect.
        Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("/")).StatusCode);
    }

    [Fact]
    public void EncryptionService_RoundTripsThroughANewInstance()
    {
        // Separate instances show that decryption works without reusing the instance that
        // encrypted the value.
        var stored = new EncryptionService().Encrypt("masterkey");

        Assert.NotEqual("masterkey", stored);
        Assert.Equal("masterkey", new EncryptionService().Decrypt(stored));
    }
}
