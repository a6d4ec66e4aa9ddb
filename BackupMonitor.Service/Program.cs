/*
 * Hosts the backup service as a web application with SQLite storage through EF Core, cookie
 * sign-in, a SignalR control hub and interactive server Razor components, plus two hosted
 * services, BackupScheduler and BackupMonitorService. The database is initialized before the
 * pipeline is configured and before app.Run starts the hosted services, so neither requests nor
 * scheduler ticks run against an uninitialized schema.
 */
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Components;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Hub;
using BackupMonitor.Service.Interfaces;
using Microsoft.EntityFrameworkCore;
using Serilog;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseStaticWebAssets();
builder.Host.UseSerilog((context, logger) => logger.ReadFrom.Configuration(context.Configuration));

// The DbContext registration on the next line reads this value, so it has to be assigned first.
Globalne.ConnectionString = builder.Configuration.GetConnectionString("DefaultConnection");
builder.Services.AddDbContext<AppDbContext>(options => options.UseSqlite(Globalne.ConnectionString));

builder.Services.AddSingleton<IEncryptionService, EncryptionService>();
builder.Services.AddSingleton<DebugModeService>();
builder.Services.AddSingleton<SignalRHubService>();
builder.Services.AddSingleton<InternalSignalRHubService>();
builder.Services.AddSingleton<DiskService>();
builder.Services.AddSingleton<DatabaseInitializerService>();
builder.Services.AddScoped<HttpClient>();
builder.Services.AddScoped<IConfigurationService, ConfigurationService>();
builder.Services.AddScoped<IFtpService, FtpService>();
builder.Services.AddScoped<IHubService, HubService>();
builder.Services.AddScoped<IOstaloService, OstaloService>();
builder.Services.AddScoped<IBackupConfigService, BackupConfigService>();
builder.Services.AddScoped<IBackupNotifier, SignalRBackupNotifier>();
// A single BackupScheduler instance serves as IBackupScheduler and as the hosted service, so
// manual triggers and the timer loop share the same running and cool-down guards; registering the
// type separately for each would create two schedulers with separate state.
builder.Services.AddSingleton<BackupScheduler>();
builder.Services.AddSingleton<IBackupScheduler>(sp => sp.GetRequiredService<BackupScheduler>());
builder.Services.AddHostedService(sp => sp.GetRequiredService<BackupScheduler>());
builder.Services.AddHostedService<BackupMonitorService>();

// Pages that require sign-in redirect to /login through the cookie scheme named in Globalne.
builder.Services.AddAuthentication(Globalne.AuthScheme)
    .AddCookie(Globalne.AuthScheme, options =>
    {
        options.Cookie.Name = Globalne.AuthCookie;
        options.LoginPath = "/login";
        options.LogoutPath = "/logout";
        options.AccessDeniedPath = "/access-denied";
    });
builder.Services.AddAuthorization();
builder.Services.AddCascadingAuthenticationState();
builder.Services.AddSignalR();
builder.Services.AddRazorComponents().AddInteractiveServerComponents();

var app = builder.Build();

// An exception here ends startup, because it is awaited before the app begins listening.
await app.Services.GetRequiredService<DatabaseInitializerService>().InitializeAsync();

// Authentication has to come before authorization, and UseAntiforgery after both, or the
// antiforgery checks run without the signed-in user.
app.UseStaticFiles();
app.UseAuthentication();
app.UseAuthorization();
app.UseAntiforgery();

app.MapStaticAssets();
app.MapHub<ControlHub>("/controlhub");
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();
