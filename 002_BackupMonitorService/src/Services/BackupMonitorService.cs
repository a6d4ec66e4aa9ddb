using BackupMonitor.Service.Helper;
using Microsoft.AspNetCore.SignalR.Client;
using Serilog;

namespace BackupMonitor.Service.Services
{
    /// <summary>
    /// Sets the service's links going once the application listens: the internal link to its own
    /// control hub (which carries the agent's version back), one hub link per active
    /// configuration, and the update check, whose download is handed to the agent.
    /// </summary>
    public class BackupMonitorService(SignalRHubService signalRHubService, InternalSignalRHubService internalHubService, IHostApplicationLifetime lifetime) : BackgroundService
    {
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var started = new TaskCompletionSource();
            using (lifetime.ApplicationStarted.Register(() => started.TrySetResult()))
                await started.Task.WaitAsync(stoppingToken);

            await internalHubService.InitializeConnectionAsync();
            internalHubService.SubscribeToEvent<string>("ReceiveNotification", poruka =>
            {
                if (poruka.StartsWith("agentversion@", StringComparison.OrdinalIgnoreCase))
                    Globalne.AgentVerzija = poruka["agentversion@".Length..];
            });

            if (Globalne.Hub != null)
            {
                await signalRHubService.InitializeAllConnectionsAsync();

                var update = await signalRHubService.CheckForUpdateAsync();
                if (update.Downloaded)
                    await SendToControlAsync($"update@{update.FileName}");
            }

            // The agent may connect after the service, so its version is asked for again each minute.
            while (!stoppingToken.IsCancellationRequested)
            {
                await SendToControlAsync("agentversion");
                await Task.Delay(TimeSpan.FromMinutes(1), stoppingToken);
            }
        }

        private async Task SendToControlAsync(string poruka)
        {
            try
            {
                if (internalHubService._internalHubConnection?.State == HubConnectionState.Connected)
                    await internalHubService._internalHubConnection.InvokeAsync("SendMessageToControl", poruka);
            }
            catch (Exception ex)
            {
                Log.Warning("Slanje poruke '{Poruka}' agentu nije uspelo: {Message}", poruka, ex.Message);
            }
        }
    }
}
