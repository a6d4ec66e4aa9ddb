/*
 * Keeps one SignalR hub connection per active configuration and checks the hub server for a newer
 * build to download. InitializeConnectionAsync gets a token by posting the configuration's
 * ClientKey over HTTP, builds a WebSockets-only hub connection, wires its handlers, adds it to
 * Connections and starts it. StartAsync falls back to a freshly authenticated, negotiated
 * connection when the direct start fails. Every ConnectionState change on a ClientConnection is
 * forwarded to the service-wide AnyConnectionStateChanged event. A Closed handler keeps retrying
 * the start until the connection is up, StopRequested is set, or the entry has left Connections.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Security;
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading.Tasks;

using BackupMonitor.Data.Models;
using BackupMonitor.Data.Requests;
using BackupMonitor.Data.Responses;
using BackupMonitor.Service.Helper;
using System.Security.Cryptography.X509Certificates;

using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;

using Serilog;

namespace BackupMonitor.Service.Services
{
    public class SignalRHubService
    {
        #region Clients

        /// <summary>
        /// Holds at most one entry per configuration Id, which InitializeConnectionAsync enforces;
        /// the lookups by Label elsewhere take the first match.
        /// </summary>
        public List<ClientConnection> Connections { get; } = new();

        /// <summary>
        /// Raised for every forwarded per-connection state change, and directly when an entry is
        /// added or removed, so subscribers see every connection through one event.
        /// </summary>
        public event Action<ClientConnection, HubConnectionState>? AnyConnectionStateChanged;

        /// <summary>
        /// Pairs a configuration with its current hub connection. HubConnection is replaced when
        /// StartAsync falls back to negotiation, so code should read it from here each time rather
        /// than keep its own reference.
        /// </summary>
        public class ClientConnection
        {
            public ConfigurationModel Configuration { get; set; }
            public HubConnection HubConnection { get; set; }

            public ConcurrentQueue<string> Messages { get; } = new();

            /// <summary>
            /// Set by StopAsync and cleared by StartAsync; the Closed handler does not restart a
            /// connection that was stopped on purpose.
            /// </summary>
            internal bool StopRequested { get; set; }

            /// <summary>
            /// Raised only by the ConnectionState setter, and only when the value actually changes.
            /// </summary>
            public event Action<ClientConnection, HubConnectionState>? ConnectionStateChanged;

            internal Action<ClientConnection, HubConnectionState>? OnAnyConnectionStateChanged;

            /// <summary>
            /// Starts as HubConnectionState.Disconnected, the enum's default value, so a new entry
            /// reports Disconnected until a start succeeds.
            /// </summary>
            private HubConnectionState _connectionState;
            public HubConnectionState ConnectionState
            {
                get => _connectionState;
                // The equality check makes repeated assignments of the same state silent; for
                // example, a Connected set by StartAsync followed by another Connected raises the
                // event once.
                internal set
                {
                    if (_connectionState != value)
                    {
                        _connectionState = value;
                        ConnectionStateChanged?.Invoke(this, _connectionState);
                    }
                }
            }

            /// <summary>
            /// Sets ConnectionState from the hub's Reconnecting, Reconnected and Closed events. It
            /// does nothing when HubConnection is null, and the handlers stay on the hub instance
            /// they were added to, so a replaced HubConnection needs them added again.
            /// </summary>
            public void AttachStateHandlers()
            {
                if (HubConnection == null) return;

                HubConnection.Reconnecting += error =>
                {
                    ConnectionState = HubConnectionState.Reconnecting;
                    return Task.CompletedTask;
                };

                HubConnection.Reconnected += connectionId =>
                {
                    ConnectionState = HubConnectionState.Connected;
                    return Task.CompletedTask;
                };

                HubConnection.Closed += error =>
                {
                    ConnectionState = HubConnectionState.Disconnected;
                    return Task.CompletedTask;
                };
            }


        }

        public async Task InitializeAllConnectionsAsync()
        {
            Serilog.Log.Information("➖ SignalR inicijalizacija - START");

            // Connections are set up one after another, so a slow login or start delays the next
            // configuration. InitializeConnectionAsync catches its own errors, so one failure does
            // not end the loop.
            foreach (var conn in Globalne.Configurations.Where(c => c.IsActive))
            {
                await InitializeConnectionAsync(conn);
            }

            Serilog.Log.Information("➖ SignalR inicijalizacija - END");
        }

        public async Task InitializeConnectionAsync(ConfigurationModel configuration)
        {
            // Matching is by configuration Id; a second call for the same configuration logs a
            // warning and leaves the existing entry untouched.
            if (Connections.Any(c => c.Configuration.Id == configuration.Id))
            {
                Log.Warning("⚠ Konekcija za {Label} već postoji.", configuration.Label);
                return;
            }

            try
            {
                // A null or empty token means the login failed (non-success status, exception or
                // empty body), and no entry is added in that case.
                var token = await AuthenticateAndGetToken(configuration);
                if (string.IsNullOrEmpty(token))
                {
                    Log.Error("    ❌ Autentikacija nije uspela (" + configuration.Label + ")!");
                    return;
                }

                var hubUrl = BuildHubUrl();

                // PRVO: pokušaj WS-direct + SkipNegotiation (najlakše za TLS-mux)
                var hub = BuildHubConnection(hubUrl, token, forceWebSocketsDirect: true);

                // The first build always uses the WebSockets-direct mode; StartAsync switches to
                // negotiation only if starting it throws.
                var clientConn = new ClientConnection
                {
                    Configuration = configuration,
                    HubConnection = hub,
                    OnAnyConnectionStateChanged = (conn, state) => AnyConnectionStateChanged?.Invoke(conn, state)
                };

                // Handlers are wired before the entry is added and started, so a Closed or
                // Reconnecting event during the first start is already observed.
                WireHubHandlers(clientConn);

                // Postavi listu/global AnyConnectionStateChanged pre Start-a (tako da možeš i odmah videti Negotiating/Connected)
                Connections.Add(clientConn);
                // Reports the new entry in its initial Disconnected state before any start
                // attempt.
                AnyConnectionStateChanged?.Invoke(clientConn, clientConn.ConnectionState);

                // A freshly built hub is always Disconnected, so this starts every new entry.
                if (hub.State == HubConnectionState.Disconnected)
                {
                    await StartAsync(clientConn);
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex, "❌ Greška pri povezivanju klijenta {Label} -- (SignalRHubService - InitializeConnectionAsync)", configuration.Label);
            }

        }

        public async Task StartAsync(ClientConnection con)
        {
            try
            {
                // Returns without doing anything unless the hub is fully Disconnected, so a call
                // during Connecting, Connected or Reconnecting is a no-op.
                if (con.HubConnection == null) return;

                if (con.HubConnection.State != HubConnectionState.Disconnected) return;

                // Clearing the flag lets the Closed handler restart this connection again after an
                // earlier StopAsync.
                con.StopRequested = false;
                // Prvo pokušaj WS-direct (ako je već prvi build bio drugačije podešen, ovde ne menjamo ništa)
                Serilog.Log.Debug("   - StartAsync: pokušavam Start (mode=WS-direct), URL={Url}", BuildHubUrl());
                await con.HubConnection.StartAsync();
                Log.Information("   ✅ SignalR konekcija (" + con.Configuration.Label + ")... KONEKTOVANA");
                // Set by hand because the hub raises no event when an initial start succeeds; the
                // setter then forwards Connected to AnyConnectionStateChanged.
                con.ConnectionState = HubConnectionState.Connected;

                // MyProc.UpdateClientsTableAsync runs only after a successful start and a
                // half-second wait, and receives the configuration label.
                await Task.Delay(500);
                await MyProc.UpdateClientsTableAsync(con.Configuration.Label);
            }
            catch (Exception ex)
            {
                // Ako WS-direct padne, automatski pređi na Negotiation fallback (mode=Auto)
                Log.Warning("    ⚠ WS-direct StartAsync nije uspeo za {Label}: {Message}", con.Configuration?.Label, ex.Message);

                // The fallback replaces the whole hub connection, because a built HubConnection's
                // transport options cannot be changed. If the second start also fails, the error
                // is logged and ConnectionState stays as it was, which keeps the Closed retry loop
                // going.
                try
                {
                    // Re-autentikuj token (da bude svež)
                    var token = await AuthenticateAndGetToken(con.Configuration);
                    if (string.IsNullOrEmpty(token))
                    {
                        Log.Error("    ❌ Fallback: autentikacija nije uspela ({Label}).", con.Configuration?.Label);
                        return;
                    }

                    // Stopiraj i dispose stari konektor
                    try { await con.HubConnection.StopAsync(); } catch { }
                    // Failures while stopping or disposing the old connection are ignored so that
                    // building the replacement always goes ahead.
                    try { await con.HubConnection.DisposeAsync(); } catch { }

                    // Build novi konektor u Negotiation mode-u (mode=Auto -> WS prefered)
                    con.HubConnection = BuildHubConnection(BuildHubUrl(), token, forceWebSocketsDirect: false);
                    // The new hub instance has none of the old handlers, so it must be wired again
                    // before it is started.
                    WireHubHandlers(con);

                    Serilog.Log.Debug("   - StartAsync: pokušavam Start (mode=Negotiation fallback), URL={Url}", BuildHubUrl());
                    await con.HubConnection.StartAsync();
                    Log.Information("   ✅ SignalR konekcija (" + con.Configuration.Label + ")... KONEKTOVANA (fallback)");
                    con.ConnectionState = HubConnectionState.Connected;

                    await Task.Delay(500);
                    await MyProc.UpdateClientsTableAsync(con.Configuration.Label);
                }
                catch (Exception ex2)
                {
                    Log.Error("    ❌ Greška prilikom startovanja SignalR konekcije: {Message} -- (SignalRHubService - StartAsync)", ex2.Message);
                }
            }
        }

        private string BuildHubUrl()
        {
            string baseAddress = Globalne.Hub.HubAddress.TrimEnd('/');
            int port = Globalne.Hub.HubPort;
            bool isHttps = baseAddress.StartsWith("https", StringComparison.OrdinalIgnoreCase);

            if (Globalne.Hub.KoristiPort && !(isHttps && port == 443))
                return $"{baseAddress}:{port}/{Globalne.Hub.HubName}";
            return baseAddress + "/" + Globalne.Hub.HubName;
        }


        /// <summary>
        /// Build HubConnection sa opcijama.
        /// forceWebSocketsDirect == true -> WebSockets + SkipNegotiation, WebSocketFactory explicit.
        /// forceWebSocketsDirect == false -> standardni negotiation (LongPolling/SSE/WebSocket) - fallback.
        /// </summary>
        private HubConnection BuildHubConnection(string hubUrl, string token, bool forceWebSocketsDirect)
        {
            // With SkipNegotiation the client connects straight to the WebSocket endpoint; the
            // SignalR client allows this only when WebSockets is the sole transport.
            if (forceWebSocketsDirect)
            {
                Log.Debug("    - BuildHubConnection: WS-direct + SkipNegotiation, URL={Url}", hubUrl);

                return new HubConnectionBuilder()
                    .WithUrl(hubUrl, options =>
                    {
                        // Token (zadržimo access_token u QS i AccessTokenProvider)
                        options.AccessTokenProvider = () => Task.FromResult(token);

                        // WebSockets only
                        options.Transports = HttpTransportType.WebSockets;
                        options.SkipNegotiation = true;

                        // Custom WebSocket factory: koristimo ClientWebSocket, copy headers (inkl. Cookie)
                        options.WebSocketFactory = async (context, ct) =>
                        {
                            // The custom factory bypasses the client's own WebSocket setup, so the
                            // request headers and the token have to be put on the socket here.
                            var ws = new ClientWebSocket();

                            // Podesi interval slanja ping-a (pomaže kod nekih sockethandlers-a)
                            ws.Options.KeepAliveInterval = TimeSpan.FromSeconds(20);


                            // Kopiraj headere iz context-a u ClientWebSocket.Options (npr. Cookie)
                            if (context.Options?.Headers != null)
                            {
                                // Copies every header from the connection options onto the
                                // handshake request.
                                foreach (var kv in context.Options.Headers)
                                {
                                    ws.Options.SetRequestHeader(kv.Key, kv.Value);
                                }
                            }

                            // Dodaj access_token u query (fallback ako factory ili headers ne prenose)
                            var uri = context.Uri.ToString();
                            try
                            {
                                var hasQuery = uri.Contains('?');
                                var hasAccessToken = uri.Contains("access_token=", StringComparison.OrdinalIgnoreCase);
                                if (!hasAccessToken)
                                {
                                    var separator = hasQuery ? "&" : "?";
                                    uri = uri + separator + "access_token=" + Uri.EscapeDataString(token);
                                }
                            }
                            catch { }

                            // Konektuj ka korigovanoj URI
                            await ws.ConnectAsync(new Uri(uri), ct);

                            // The socket is returned already connected; the SignalR client takes
                            // over the handshake from here.
                            return ws;
                        };
                    })
                    .WithAutomaticReconnect()
                    .Build();
            }
            else
            {
                Log.Debug("    - BuildHubConnection: Negotiation fallback (prefer WS), URL={Url}", hubUrl);

                // Negotiation lets the server choose among the three allowed transports, so this
                // connection can work where a direct WebSocket cannot.
                return new HubConnectionBuilder()
                    .WithUrl(hubUrl, options =>
                    {
                        options.AccessTokenProvider = () => Task.FromResult(token);

                        // Prefer WebSockets but allow fallback
                        options.Transports =
                            HttpTransportType.WebSockets |
                            HttpTransportType.ServerSentEvents |
                            HttpTransportType.LongPolling;

                        options.SkipNegotiation = false;

                        // The handler passed in is ignored and a new SocketsHttpHandler is
                        // returned for each call; ALPN offers only HTTP/1.1, with 20-second
                        // connect and keep-alive-ping timeouts.
                        options.HttpMessageHandlerFactory = (e) =>
                        {
                            return new SocketsHttpHandler
                            {
                                ConnectTimeout = TimeSpan.FromSeconds(20),
                                PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
                                AutomaticDecompression = DecompressionMethods.All,
                                KeepAlivePingDelay = TimeSpan.FromSeconds(20),
                                KeepAlivePingTimeout = TimeSpan.FromSeconds(20),
                                SslOptions = new SslClientAuthenticationOptions
                                {
                                    ApplicationProtocols = new List<SslApplicationProtocol> { SslApplicationProtocol.Http11 }
                                }
                            };
                        };
                    })
                    .WithAutomaticReconnect()
                    .Build();
            }
        }

        /// <summary>
        /// Runs for each HubConnection instance a ClientConnection gets, both the first one and any
        /// fallback replacement.
        /// </summary>
        private void WireHubHandlers(ClientConnection clientConn)
        {
            // Kratko podešavanje timeout-a (lakše uočaj lagove)
            var hub = clientConn.HubConnection;
            // The connection is treated as lost if nothing arrives from the server for 60 seconds;
            // the client sends its own ping every 20 seconds.
            hub.ServerTimeout = TimeSpan.FromSeconds(60);
            hub.KeepAliveInterval = TimeSpan.FromSeconds(20);

            // Prati promene konekcije (a fallback wires the same clientConn again, so the handler is
            // removed first and stays subscribed once)
            clientConn.ConnectionStateChanged -= RaiseAnyConnectionStateChanged;
            clientConn.ConnectionStateChanged += RaiseAnyConnectionStateChanged;

            // Closed -> attempt restart, again after each failed start, unless the connection was
            // stopped on purpose or is no longer in Connections
            hub.Closed += async (error) =>
            {
                // With WithAutomaticReconnect, Closed fires when the hub stops or when automatic
                // reconnection gives up, not on every dropped socket.
                Log.Warning("   ⚠ SignalR konekcija (" + clientConn.Configuration.Label + ")... DISKONEKTOVANA");
                clientConn.ConnectionState = HubConnectionState.Disconnected;

                // Each pass waits AutoReconnectDelay seconds (for example 5 gives 5000 ms) before
                // checking. StartAsync catches its own errors, so success is judged by
                // ConnectionState rather than by an exception, and the loop ends once it reads
                // Connected.
                do
                {
                    await Task.Delay(Globalne.Hub.AutoReconnectDelay * 1000);
                    // This check happens after the delay, so a StopAsync or a removal from
                    // Connections during the wait still prevents the restart.
                    if (clientConn.StopRequested || !Connections.Contains(clientConn)) return;
                    await StartAsync(clientConn);
                } while (clientConn.ConnectionState != HubConnectionState.Connected);
            };

            // Reconnecting / Reconnected event handlers (informativni)
            hub.Reconnecting += (error) =>
            {
                Log.Warning("  🔄 SignalR konekcija (" + clientConn.Configuration.Label + ")... REKONEKCIJA...");
                // The setter forwards this to AnyConnectionStateChanged through the handler
                // subscribed above.
                clientConn.ConnectionState = HubConnectionState.Reconnecting;
                return Task.CompletedTask;
            };

            hub.Reconnected += (connectionId) =>
            {
                Log.Information("   ✅ SignalR konekcija (" + clientConn.Configuration.Label + ")... REKONEKTOVANA");
                clientConn.ConnectionState = HubConnectionState.Connected;
                return Task.CompletedTask;
            };
        }

        /// <summary>
        /// Forwards a single connection's change to the service-wide event; as a named method it
        /// can be unsubscribed, which the wiring above depends on.
        /// </summary>
        private void RaiseAnyConnectionStateChanged(ClientConnection conn, HubConnectionState state) =>
            AnyConnectionStateChanged?.Invoke(conn, state);

        /// <summary>
        /// Returns the token on a success status, and null on a failure status, an exception or a
        /// missing body, so callers only need a null-or-empty check.
        /// </summary>
        private async Task<string> AuthenticateAndGetToken(ConfigurationModel config)
        {

            var data = new LoginClientRequest(null, false)
            {
                Key = config.ClientKey
            };

            // Uses HTTP/1.1 only, through both ALPN and the request version policy, with a
            // 20-second overall timeout. Disposing the HttpClient also disposes this handler.
            var handler = new SocketsHttpHandler
            {
                ConnectTimeout = TimeSpan.FromSeconds(20),
                PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
                AutomaticDecompression = DecompressionMethods.All,
                KeepAlivePingDelay = TimeSpan.FromSeconds(20),
                KeepAlivePingTimeout = TimeSpan.FromSeconds(20),
                SslOptions = new SslClientAuthenticationOptions
                {
                    ApplicationProtocols = new List<SslApplicationProtocol> { SslApplicationProtocol.Http11 }
                }
            };
            using var httpClient = new HttpClient(handler);
            httpClient.Timeout = TimeSpan.FromSeconds(20);
            httpClient.DefaultRequestVersion = System.Net.HttpVersion.Version11;
            httpClient.DefaultVersionPolicy = System.Net.Http.HttpVersionPolicy.RequestVersionOrLower;

            var url = Globalne.Hub.KoristiPort
                ? $"{Globalne.Hub.HubAddress.TrimEnd('/')}:{Globalne.Hub.HubPort}/"
                : Globalne.Hub.HubAddress.TrimEnd('/') + "/";

            // Main endpoint sa API ključem (data.Key je popunjen)
            try
            {
                var response = await httpClient.PostAsJsonAsync(url + "api/authentication/ClientLogin/", data);
                if (response.IsSuccessStatusCode)
                {
                    // Parsiraj uspešan odgovor
                    var token = await response.Content.ReadFromJsonAsync<LoginClientResponse>();

                    Log.Information("   ✅ Autentikacija uspješna (" + config.Label + ").");
                    return token?.Token;
                }
                else
                {
                    Log.Warning($@"  Autentikacija nije uspela ({config.Label}). Kod: {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                Log.Error($@"    ❌ Greška prilikom autentifikacije ({config.Label}):  " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Looks up the entry by Label. If none exists, only an active configuration with that
        /// label is initialized; otherwise the old hub is torn down and the same configuration is
        /// set up again.
        /// </summary>
        public async Task ResetAndInitializeAsync(string label)
        {
            var conn = Connections.FirstOrDefault(c => c.Configuration.Label == label);
            if (conn == null)
            {
                var config = Globalne.Configurations.FirstOrDefault(c => c.Label == label && c.IsActive);
                if (config != null)
                    await InitializeConnectionAsync(config);
                return;
            }

            try
            {
                Log.Information("🔄 Resetujem konekciju {Label}", label);

                var configuration = conn.Configuration;
                // Failures while stopping or disposing are ignored so the entry is still removed
                // and rebuilt.
                try { await conn.HubConnection.StopAsync(); } catch { }
                try { await conn.HubConnection.DisposeAsync(); } catch { }

                // Removing the entry first is what lets InitializeConnectionAsync's duplicate-Id
                // check pass. It also makes any pending Closed retry loop for the old entry exit
                // at its next check.
                Connections.Remove(conn);
                AnyConnectionStateChanged?.Invoke(conn, HubConnectionState.Disconnected);

                // Reuses the stored configuration without checking IsActive again, and goes
                // through the full login and WebSockets-direct start.
                await InitializeConnectionAsync(configuration);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "❌ Greška pri resetovanju konekcije {Label} -- (SignalRHubService - ResetAndInitializeAsync)", label);
            }
        }


        /// <summary>
        /// Unlike StopAsync, this disposes the hub and drops the entry. An entry whose hub is
        /// already Disconnected returns early and stays in Connections.
        /// </summary>
        public async Task StopConnectionAsync(string label)
        {
            var conn = Connections.FirstOrDefault(c => c.Configuration.Label == label);
            if (conn == null)
                return;

            try
            {
                Log.Information("🛑 Zaustavljam konekciju za {Label}", label);

                if (conn.HubConnection is null)
                    return;

                if (conn.HubConnection.State == HubConnectionState.Disconnected)
                    return;

                await conn.HubConnection.StopAsync();
                await conn.HubConnection.DisposeAsync();

                // Once the entry is removed, the Closed handler's membership check stops any
                // restart.
                Connections.Remove(conn);
                AnyConnectionStateChanged?.Invoke(conn, HubConnectionState.Disconnected);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "❌ Greška pri zaustavljanju konekcije za {Label}  -- (SignalRHubService - StopConnectionAsync)", label);
            }
        }

        /// <summary>
        /// Stops the hub but keeps the entry and the HubConnection, so StartAsync can start it
        /// again later.
        /// </summary>
        public async Task StopAsync(ClientConnection con)
        {
            try
            {
                if (con == null) return;

                // The flag is set before the state check, so a connection that is already
                // Disconnected and waiting in the Closed retry loop also stops retrying.
                con.StopRequested = true;
                if (con.ConnectionState == HubConnectionState.Disconnected) return;

                await con.HubConnection.StopAsync();
                con.ConnectionState = HubConnectionState.Disconnected;

            }
            catch (Exception ex)
            {
                Log.Error("    ❌ Greška prilikom diskonektovanja sa SignalR: {Message} -- (SignalRHubService - StopAsync)", ex.Message);
            }
        }

        public async Task StopAllConnectionsAsync()
        {
            // Iterates a copy, so the list can change during the awaits without breaking the
            // enumeration. A failure on one connection is logged and the rest are still stopped.
            foreach (var conn in Connections.ToList())
            {
                try
                {
                    Log.Information("🛑 Zaustavljam konekciju za {Label}", conn.Configuration.Label);
                    await conn.HubConnection.StopAsync();
                    await conn.HubConnection.DisposeAsync();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "❌ Greška pri zaustavljanju konekcije za {Label}", conn.Configuration.Label);
                }
            }

            // Clearing the list also makes any Closed retry loop exit at its next membership
            // check.
            Connections.Clear();
        }

        #endregion

        #region UPDATE CHECK

        /// <summary>
        /// Returns (true, "&lt;version&gt;.zip") only after a newer build has been downloaded and
        /// saved. Any failure (network, a null response, an unparsable version or a file write) is
        /// logged and returns (false, null).
        /// </summary>
        public async Task<UpdateChecker> CheckForUpdateAsync()
        {
            try
            {
                var handler = new SocketsHttpHandler
                {
                    ConnectTimeout = TimeSpan.FromSeconds(20),
                    PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
                    AutomaticDecompression = DecompressionMethods.All,
                    KeepAlivePingDelay = TimeSpan.FromSeconds(20),
                    KeepAlivePingTimeout = TimeSpan.FromSeconds(20),
                    SslOptions = new SslClientAuthenticationOptions
                    {
                        ApplicationProtocols = new List<SslApplicationProtocol> { SslApplicationProtocol.Http11 }
                    }
                };
                using var httpClient = new HttpClient(handler);
                // The 120-second timeout covers the download of the archive as well as the version
                // query.
                httpClient.Timeout = TimeSpan.FromSeconds(120);
                httpClient.DefaultRequestVersion = System.Net.HttpVersion.Version11;
                httpClient.DefaultVersionPolicy = System.Net.Http.HttpVersionPolicy.RequestVersionOrLower;

                string baseAddress = Globalne.Hub.HubAddress.TrimEnd('/');
                int port = Globalne.Hub.HubPort;
                bool isHttps = baseAddress.StartsWith("https", StringComparison.OrdinalIgnoreCase);

                var url = Globalne.Hub.KoristiPort && !(isHttps && port == 443) && !(!isHttps && port == 80)
                    ? $"{baseAddress}:{port}/"
                    : baseAddress + "/";

                var apiUrl = url + "api/update/latest";

                Log.Debug("    - SignalRHubService - CheckForUpdateAsync Update check URL: {Url}", apiUrl);

                var info = await httpClient.GetFromJsonAsync<UpdateInfo>(apiUrl);

                // Uses the normalized product version first, then the first three parts of the
                // assembly version, and finally "0.0.0", so any parsable server version counts as
                // newer.
                var currentVersion = MyProc.NormalizeVersionXyz(System.Diagnostics.FileVersionInfo.GetVersionInfo(typeof(Program).Assembly.Location).ProductVersion)
                    ?? typeof(Program).Assembly.GetName().Version?.ToString(3)
                       ?? "0.0.0";

                // Version comparison is numeric per component, so "1.2.10" is newer than "1.2.9".
                if (Version.Parse(info.Version) > Version.Parse(currentVersion))
                {
                    Serilog.Log.Information("   - Nova verzija {Version} je dostupna, preuzimam update...", info.Version);
                    // Preuzmi ZIP i sačuvaj
                    var bytes = await httpClient.GetByteArrayAsync(info.DownloadUrl);
                    // Saves to a fixed update folder, creating it if needed.
                    var newFolder = $@"C:\Program Files\Dorbenor NT\Update";
                    var zipPath = Path.Combine(newFolder, $"{info.Version}.zip");

                    if (!Directory.Exists(newFolder))
                        Directory.CreateDirectory(newFolder);

                    // A file of the same name is overwritten.
                    await File.WriteAllBytesAsync(zipPath, bytes);


                    Serilog.Log.Information("Ažuriranje preuzeto");
                    // The second value is only the file name, not the full path.
                    return new UpdateChecker(true, info.Version + ".zip");
                }

                return new UpdateChecker(false, null);
            }
            catch (Exception e)
            {
                Serilog.Log.Error($"     - SignalRHubService: Greška pri proveri ili preuzimanju update-a. " + e.Message);
                return new UpdateChecker(false, null);
            }
        }

        #endregion
    }
}
