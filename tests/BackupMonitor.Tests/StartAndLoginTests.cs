using System.Net;
using System.Text.RegularExpressions;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Mvc.Testing;

namespace BackupMonitor.Tests;

public class StartAndLoginTests : IClassFixture<ServiceFactory>
{
    private readonly ServiceFactory _factory;

    public StartAndLoginTests(ServiceFactory factory) => _factory = factory;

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
        _factory.CreateClient();

        Assert.True(File.Exists(_factory.DatabasePath));
        Assert.Equal("SYSDBA", Globalne.Ostalo.DatabaseUsername);
        Assert.Equal(new[] { 1, 2, 3 }, Globalne.FtpServers.Select(f => f.Id));
    }

    [Fact]
    public async Task Login_WithSeededPassword_ReachesDashboard()
    {
        var client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        var response = await LogInAsync(client, "<ADMIN_PASSWORD>");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);

        var dashboard = await client.GetAsync("/");
        Assert.Equal(HttpStatusCode.OK, dashboard.StatusCode);
        Assert.Contains("Podešavanja", await dashboard.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Login_WithWrongPassword_StaysOnLoginWithMessage()
    {
        var client = _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

        var response = await LogInAsync(client, "pogresna");

        Assert.Contains("Pogrešna lozinka!", WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync()));
        Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("/")).StatusCode);
    }

    [Fact]
    public void EncryptionService_RoundTripsThroughANewInstance()
    {
        var stored = new EncryptionService().Encrypt("masterkey");

        Assert.NotEqual("masterkey", stored);
        Assert.Equal("masterkey", new EncryptionService().Decrypt(stored));
    }
}
