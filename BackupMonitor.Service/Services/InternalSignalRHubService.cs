using Microsoft.AspNetCore.SignalR.Client;
using Serilog;

namespace BackupMonitor.Service.Services
{
    /// <summary>
    /// Holds one client connection to the local control hub and mirrors its state; the Closed
    /// handler restarts it after a delay, so a close that automatic reconnect gives up on does not
    /// leave it down.
    /// </summary>
    public class InternalSignalRHubService
    {
        /// <summary>
        /// Stays null until InitializeConnectionAsync runs; StartAsync, StopAsync and
        /// SubscribeToEvent all tolerate null and do nothing.
        /// </summary>
        public HubConnection _internalHubConnection;
        private bool _stopRequested;
        private HubConnectionState _internalConnectionState = HubConnectionState.Disconnected;

        public HubConnectionState InternalConnectionState
        {
            get => _internalConnectionState;
            private set
            {
                // Only writes on a change, so setting the same state twice is harmless.
                if (_internalConnectionState != value)
                {
                    _internalConnectionState = value;
                }
            }
        }

        /// <summary>
        /// Returns true once handlers are attached even if the first start failed, because
        /// StartAsync logs its own errors instead of throwing and tries again after five seconds.
        /// </summary>
        public async Task<bool> InitializeConnectionAsync()
        {
            try
            {
                Log.Information("➖  Internal SignalR inicijalizacija - START");

                Log.Information("   ⏳ Interna SignalR konekcija...");
                // Ovde možeš promeniti port i adresu po potrebi
                string hubUrl = "http://localhost:5100/controlhub";
                // Calling this again builds a new connection and drops the reference to the old
                // one without stopping it.
                _internalHubConnection = new HubConnectionBuilder().WithUrl(hubUrl)
                                                      .WithAutomaticReconnect().Build();

                // Closed fires when a stop or a failed reconnect ends the connection; after a
                // failed reconnect this starts it again five seconds later, and a start that fails
                // tries again after another five seconds. A stop asked for with StopAsync holds.
                _internalHubConnection.Closed += async error =>
                {
                    Log.Warning("   ⚠ Interna SignalR konekcija... DISKONEKTOVANA");
                    InternalConnectionState = HubConnectionState.Disconnected;

                    // Pokušaj ponovnog povezivanja
                    await Task.Delay(5000);
                    // StartAsync returns early unless the state is Disconnected, so it cannot
                    // double-start.
                    if (!_stopRequested) await StartAsync();
                };

                _internalHubConnection.Reconnecting += error =>
                {
                    Log.Warning("  🔄 Interna SignalR konekcija... REKONEKCIJA...");
                    InternalConnectionState = HubConnectionState.Reconnecting;

                    return Task.CompletedTask;
                };

                _internalHubConnection.Reconnected += connectionId =>
                {
                    Log.Information("   ✅ Interna SignalR konekcija... REKONEKTOVANA");
                    InternalConnectionState = HubConnectionState.Connected;

                    return Task.CompletedTask;
                };

                // A freshly built connection is always Disconnected here, so this start runs on
                // every initialization.
                if (_internalHubConnection.State == HubConnectionState.Disconnected)
                    await StartAsync();

                Log.Information("➖ Interna SignalR inicijalizacija - END");
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("    ❌ Greška prilikom povezivanja na Interni SignalR: {Message}", ex.Message);
                Log.Error("    Stack Trace: {StackTrace}", ex.StackTrace);
                return false;
            }
        }

        public async Task StartAsync()
        {
            try
            {
                // Starting is only valid from Disconnected; a connection that is connecting or
                // reconnecting is left alone.
                if (_internalHubConnection == null || _internalHubConnection.State != HubConnectionState.Disconnected)
                    return;

                _stopRequested = false;
                await _internalHubConnection.StartAsync();
                Log.Information("   ✅ Interna SignalR konekcija... KONEKTOVANA");
                InternalConnectionState = HubConnectionState.Connected;
            }
            catch (Exception ex)
            {
                Log.Error("    ❌ Greška prilikom startovanja Interne SignalR konekcije: {Message}", ex.Message);
                Log.Error("    Stack Trace: {StackTrace}", ex.StackTrace);
                _ = Task.Run(async () =>
                {
                    await Task.Delay(5000);
                    if (!_stopRequested) await StartAsync();
                });
            }
        }

        public async Task StopAsync()
        {
            try
            {
                // Set first, so a restart still waiting is called off as well; the Closed that a
                // stop raises then leaves the connection down.
                _stopRequested = true;
                if (_internalHubConnection == null || _internalHubConnection.State == HubConnectionState.Disconnected)
                    return;

                await _internalHubConnection.StopAsync();
                InternalConnectionState = HubConnectionState.Disconnected;
            }
            catch (Exception ex)
            {
                Log.Error("    ❌ Greška prilikom diskonektovanja sa Internog SignalR: {Message}", ex.Message);
            }
        }

        /// <summary>
        /// Handlers must be registered after InitializeConnectionAsync, otherwise the connection is
        /// null and the call does nothing.
        /// </summary>
        public void SubscribeToEvent<T>(string eventName, Action<T> handler) =>
            _internalHubConnection?.On(eventName, handler);
    }
}
