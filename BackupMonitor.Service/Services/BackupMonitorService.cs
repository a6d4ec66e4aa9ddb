using BackupMonitor.Service.Helper;
using Microsoft.AspNetCore.SignalR.Client;
using Serilog;

namespace BackupMonitor.Service.Services
{
    /// <summary>
    /// Sets the service's links going once the application listens: the internal link to its own
    /// control hub (which carries the agent's version back), one hub link per active
    /// configuration, and the update check, whose download is handed to the agent once it answers.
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

            string? update = null;
            if (Globalne.Hub != null)
            {
                await signalRHubService.InitializeAllConnectionsAsync();

                var checker = await signalRHubService.CheckForUpdateAsync();
                if (checker.Downloaded)
                    update = $"update@{checker.FileName}";
            }

            // The agent may connect after the service, so its version is asked for each minute, and
            // a downloaded update goes out once the agent has answered.
            while (!stoppingToken.IsCancellationRequested)
            {
                if (update != null && !string.IsNullOrEmpty(Globalne.AgentVerzija))
                {
                    await SendToControlAsync(update);
                    update = null;
                }
                await SendToControlAsync("agentversion");
                await Task.Delay(TimeSpan.FromMinutes(1), stoppingToken);
            }
        }

        /// <summary>
        /// The links are stopped with the application, so none keeps restarting after it.
        /// </summary>
        public override async Task StopAsync(CancellationToken cancellationToken)
        {
            await internalHubService.StopAsync();
            await signalRHubService.StopAllConnectionsAsync();
            await base.StopAsync(cancellationToken);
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
