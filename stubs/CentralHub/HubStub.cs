// STAND-IN: a small replacement for the central hub that the service reports to (the real hub is
// a server that commands many clients and is not rebuilt here). It does, with real state, only what
// the service calls:
//   POST api/authentication/ClientLogin/   a fresh token for a client key it was given, else 401
//   SignalR hub at /{HubName}              only for its tokens; logs the backup events and keeps
//                                          which client keys are connected
//   POST api/clients/updateclientinfo/     logs and keeps the client info
//   GET  api/update/latest                 the highest <version>.zip in UpdateFolder, served at
//                                          GET api/update/download/{file}
// Settings (appsettings or command line): ClientKeys (list of GUIDs), HubName, UpdateFolder, Urls.
using System.Collections.Concurrent;
using System.Text.Json;
using BackupMonitor.Data.Requests;
using BackupMonitor.Data.Responses;
using Microsoft.AspNetCore.SignalR;

namespace BackupMonitor.Stubs.CentralHub;

public static class HubStub
{
    public static ConcurrentQueue<ClientUpdateDto> ClientInfos { get; } = new();

    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSignalR();
        builder.Services.AddSingleton<ClientTokens>();
        var app = builder.Build();
        var config = app.Configuration;
        var tokens = app.Services.GetRequiredService<ClientTokens>();
        var log = app.Logger;
        var keys = config.GetSection("ClientKeys").Get<Guid[]>() ?? [];
        var hubPath = "/" + (config["HubName"] ?? "backuphub");

        app.MapPost("/api/authentication/ClientLogin/", (LoginClientRequest request) =>
        {
            if (request.Key is not Guid key || !keys.Contains(key))
            {
                log.LogWarning("ClientLogin refused for key {Key}", request.Key);
                return Results.Unauthorized();
            }
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = key;
            log.LogInformation("ClientLogin accepted for key {Key}", key);
            return Results.Ok(new LoginClientResponse(true, "OK", token));
        });

        // Only tokens issued above reach the hub: in the query (WebSockets) or as a bearer header.
        app.Use(async (context, next) =>
        {
            if (context.Request.Path.StartsWithSegments(hubPath) && !tokens.ContainsKey(ClientTokens.Of(context)))
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await next();
        });
        app.MapHub<BackupHub>(hubPath);

        app.MapPost("/api/clients/updateclientinfo/", (ClientUpdateDto info) =>
        {
            log.LogInformation("Client info {Client}: {Info}", info.ClientId, JsonSerializer.Serialize(info));
            ClientInfos.Enqueue(info);
            return Results.Ok();
        });

        app.MapGet("/api/update/latest", (HttpRequest request) =>
        {
            var latest = Directory.GetFiles(config["UpdateFolder"] ?? ".", "*.zip")
                .Select(path => Version.TryParse(Path.GetFileNameWithoutExtension(path), out var v) ? v : null)
                .Where(v => v != null).Max();
            return latest == null
                ? Results.NotFound()
                : Results.Ok(new { Version = latest.ToString(), DownloadUrl = $"{request.Scheme}://{request.Host}/api/update/download/{latest}.zip" });
        });
        app.MapGet("/api/update/download/{file}", (string file) =>
            Results.File(Path.Combine(Path.GetFullPath(config["UpdateFolder"] ?? "."), Path.GetFileName(file)), "application/zip"));

        return app;
    }
}

/// <summary>
/// Issued tokens and the client key each was issued for.
/// </summary>
public class ClientTokens : ConcurrentDictionary<string, Guid>
{
    public static string Of(HttpContext context) =>
        context.Request.Query["access_token"].FirstOrDefault()
        ?? context.Request.Headers.Authorization.ToString().Replace("Bearer ", "");
}

/// <summary>
/// Receives the service's backup events and keeps them, newest last, with the sender's client key.
/// </summary>
public class BackupHub(ClientTokens tokens, ILogger<BackupHub> log) : Hub
{
    public static ConcurrentQueue<(Guid ClientKey, string Method, JsonElement Envelope)> Received { get; } = new();

    /// <summary>
    /// Live connections by connection id, with their client key.
    /// </summary>
    public static ConcurrentDictionary<string, Guid> Connected { get; } = new();

    public override Task OnConnectedAsync()
    {
        Connected[Context.ConnectionId] = tokens.GetValueOrDefault(ClientTokens.Of(Context.GetHttpContext()!));
        return Task.CompletedTask;
    }

    public override Task OnDisconnectedAsync(Exception? exception)
    {
        Connected.TryRemove(Context.ConnectionId, out _);
        return Task.CompletedTask;
    }

    private Task Keep(string method, JsonElement envelope)
    {
        var key = tokens.GetValueOrDefault(ClientTokens.Of(Context.GetHttpContext()!));
        Received.Enqueue((key, method, envelope));
        log.LogInformation("{Method} from {Key}: {Envelope}", method, key, envelope.GetRawText());
        return Task.CompletedTask;
    }

    public Task BackupStarted(JsonElement envelope) => Keep(nameof(BackupStarted), envelope);
    public Task BackupPhase(JsonElement envelope) => Keep(nameof(BackupPhase), envelope);
    public Task BackupUploadResult(JsonElement envelope) => Keep(nameof(BackupUploadResult), envelope);
    public Task BackupCompleted(JsonElement envelope) => Keep(nameof(BackupCompleted), envelope);
    public Task BackupError(JsonElement envelope) => Keep(nameof(BackupError), envelope);
}
