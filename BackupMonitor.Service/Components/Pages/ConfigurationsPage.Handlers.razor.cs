/*
 * Code-behind for a Blazor settings page that loads and edits four groups of settings: backup
 * configurations, a hub connection, FTP servers and the OstaloModel database settings. Each group
 * follows one cycle: a Start* method copies the stored model into an edit model, the markup edits
 * that copy, and a Save* method sends it to its service, reloads, closes a Bootstrap modal through
 * JS interop and reports through ShowMessage. A server-side file and folder picker shares one set
 * of _picker* fields: ShowPicker opens it, the navigation methods refill its lists, and the
 * Confirm methods write the chosen path into the model selected by _pickerTarget and
 * _isPickingForNew. Two one-shot timers clear status text after four seconds and are disposed with
 * the component.
 */
namespace BackupMonitor.Service.Components.Pages
{
    using BackupMonitor.Data.Models;
    using BackupMonitor.Service.Helper;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.JSInterop;
    using Serilog;
    using System.Diagnostics;
    
    public partial class ConfigurationsPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Null-safe counts for the summary: before the first load, or after a failed one, both
        /// read as 0 rather than throwing.
        /// </summary>
        private int ConfigCount => _configurations?.Count ?? 0;
        private int ConfigActiveCount => _configurations?.Count(c => c.IsActive) ?? 0;
        /// <summary>
        /// FTP servers are held in the shared static Globalne.FtpServers, so this count follows
        /// whatever SaveFtp and DeleteFtp last stored there.
        /// </summary>
        private int FtpCount => Globalne.FtpServers?.Count ?? 0;
        /// <summary>
        /// A hub record with a blank address counts as not configured, which matches BuildHubUrl
        /// returning an empty string in that case.
        /// </summary>
        private bool HubConfigured => _hub != null && !string.IsNullOrWhiteSpace(_hub.HubAddress);
        private bool OstaloConfigured => _ostalo != null;

        /// <summary>
        /// Null when no hub is loaded; it is recomputed on every read, so it follows changes to
        /// _hub without any caching.
        /// </summary>
        private string? HubUrl => _hub != null ? BuildHubUrl(_hub) : null;

        // --- One-way Guid binding helpers ---
        private string _clientKeyInput
        {
            // Shows the edit model's key in upper case; Guid parsing ignores case, so the round
            // trip through the text box keeps the same value.
            get => _editConfig.ClientKey.ToString().ToUpperInvariant();
            set
            {
                // Text that does not parse leaves the previous key in place, so a half-typed value
                // never clears ClientKey on an existing configuration.
                if (Guid.TryParse(value, out var guid))
                    _editConfig.ClientKey = guid;
            }
        }

        private string _clientKeyInputNew
        {
            // A new configuration may have no key yet, and that shows as an empty box.
            get => _newConfig.ClientKey?.ToString().ToUpperInvariant() ?? string.Empty;
            set
            {
                // Unlike the edit binding, blank text resets the key to null; other unparsable
                // text leaves the last valid key untouched.
                if (Guid.TryParse(value, out var guid))
                    _newConfig.ClientKey = guid;
                else if (string.IsNullOrWhiteSpace(value))
                    _newConfig.ClientKey = null;
            }
        }
        /// <summary>
        /// The loads run one after another; each loader catches and reports its own failure, so the
        /// later loads and the timer setup still run.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Globalne.Naslov = "Podešavanja";
            await LoadConfigurations();
            await LoadHub();
            await LoadOstalo();
            // The timers are created only after loading, so a failure reported by ShowMessage
            // during loading skips the timer calls through the null-conditional operators.
            SetupMessageTimer();
            SetupFtpMessageTimer();
        }

        // ============================================================
        // Helpers (private static members)
        // ============================================================

        /// <summary>
        /// Vraća maskiranu šifru (•) ako je zadata, inače —
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private static string MaskPwd(string? p)
        {
            // The mask keeps the password length, so "abc" becomes three bullets; null, empty or
            // whitespace-only input gives an em dash.
            return !string.IsNullOrWhiteSpace(p) ? new string('•', p.Length) : "—";
        }

        /// <summary>
        /// Skraćuje string (putanju) - ukoliko je duża od zadate ostavlja prvih max-3 karaktera 
        /// a umesto ostalog stavlja ...
        /// </summary>
        /// <param name="p"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private static string TrimPath(string? p, int max = 28)
        {
            // The result is at most max characters: with max 28, a 40-character path keeps its
            // first 25 characters plus "..."; null or blank input gives an empty string.
            if (!string.IsNullOrWhiteSpace(p))
                return p.Length > max ? p.Substring(0, max - 3) + "..." : p;
            else
                return "";

        }

        /// <summary>
        /// Text za prikazivanje Ftp šifrovanja
        /// </summary>
        /// <param name="enc"></param>
        /// <returns></returns>
        private static string GetEncryptionLabel(string? enc)
        {
            // Matching here is case-sensitive, so "sftp" falls through to the default arm and is
            // shown as typed, while GetEncBadgeClass lowercases first and still returns the SFTP
            // badge.
            if (string.IsNullOrWhiteSpace(enc)) return "Plain";
            return enc switch
            {
                "Implicit" => "FTPS Implicit",
                "Explicit" => "FTPS Explicit",
                "SFTP" => "SFTP",
                _ => enc
            };
        }


        /// <summary>
        /// Maps the stored encryption value to a CSS badge class, ignoring case; blank means plain
        /// FTP and any unknown value gets the generic secondary badge.
        /// </summary>
        private static string GetEncBadgeClass(string? enc)
        {
            if (string.IsNullOrWhiteSpace(enc)) return "badge-ftp-none";
            return enc.ToLowerInvariant() switch
            {
                "implicit" => "badge-ftp-implicit",
                "explicit" => "badge-ftp-explicit",
                "sftp" => "badge-ftp-sftp",
                _ => "badge-secondary"
            };
        }

        /// <summary>
        /// Skraćuje bajt string u KB, MB, GB, TB
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        private static string FormatSize(long bytes)
        {
            // Each step divides by 1024 and stops at the first unit below 1024, so 1536 gives 1.5
            // KB and 5242880 gives 5 MB. Values under 1024, negatives included, print as raw
            // bytes. Formatting uses the current culture, so the decimal separator can vary.
            if (bytes < 1024) return bytes + " B";
            double kb = bytes / 1024.0;
            // KB keeps one decimal place and the larger units keep two.
            if (kb < 1024) return kb.ToString("0.#") + " KB";
            double mb = kb / 1024.0;
            if (mb < 1024) return mb.ToString("0.##") + " MB";
            double gb = mb / 1024.0;
            if (gb < 1024) return gb.ToString("0.##") + " GB";
            double tb = gb / 1024.0;
            return tb.ToString("0.##") + " TB";
        }

        private string GetDbPasswordDisplay()
        {
            // The stored password is encrypted, so it is decrypted only to learn its length for
            // the mask; the plaintext itself is never returned.
            if (_ostalo == null) return "—";
            try
            {
                var dec = EncryptionService.Decrypt(_ostalo.DatabasePassword ?? string.Empty) ?? string.Empty;
                return MaskPwd(dec);
            }
            catch
            {
                // Any decryption failure shows an error marker instead of breaking the render.
                return "(greška)";
            }
        }

        private void ToggleShowDbPwd()
        {
            _showDbPassword = !_showDbPassword;
        }

        // ============================================================
        // HUB CONFIG
        // ============================================================

        private async Task LoadHub()
        {
            try
            {
                // On failure _hub keeps its previous value, which is null on the first load, so
                // HubConfigured and HubUrl report no hub.
                _hub = await HubConfigService.GetAsync();
            }
            catch (Exception ex)
            {
                ShowMessage("Greška prilikom učitavanja HUB podešavanja.", true);
                Log.Error(ex, "Error loading hub configuration");
            }
        }

        private void StartEditHub()
        {
            // Edits work on a copy, so cancelling the modal leaves _hub unchanged. With no stored
            // hub the copy gets Id 0, port 0, port use on and a reconnect delay of 5.
            _hubEdit = new HubModel
            {
                Id = _hub?.Id ?? 0,
                HubName = _hub?.HubName,
                HubAddress = _hub?.HubAddress,
                HubPort = _hub?.HubPort ?? 0,
                KoristiPort = _hub?.KoristiPort ?? true,
                AutoReconnectDelay = _hub?.AutoReconnectDelay ?? 5
            };
        }

        private async Task SaveHub()
        {
            try
            {
                var saved = await HubConfigService.UpsertAsync(_hubEdit);
                // Only a returned record with a positive Id counts as saved; otherwise _hub stays
                // as it was and an error message is shown.
                if (saved != null && saved.Id > 0)
                {
                    _hub = saved;
                    ShowMessage("HUB podešavanja su uspešno sačuvana.", false);
                    // Closes the modal by evaluating script in the browser; #hubModal must already
                    // have a Bootstrap Modal instance for hide() to run.
                    await JS.InvokeVoidAsync("eval",
                        "bootstrap.Modal.getInstance(document.querySelector('#hubModal')).hide()");
                }
                else
                {
                    ShowMessage("Greška: HUB podešavanja nisu sačuvana.", true);
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Greška prilikom čuvanja HUB podešavanja.", true);
                Log.Error(ex, "Error saving hub configuration");
            }
        }

        private static string? BuildHubUrl(HubModel? hub)
        {
            if (hub == null || string.IsNullOrWhiteSpace(hub.HubAddress))
                return string.Empty;

            var url = hub.HubAddress.Trim();
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                // Addresses without http or https get plain http.
                url = "http://" + url;
            }

            var schemeSeparatorIndex = url.IndexOf("://", StringComparison.Ordinal);
            // After the prepend a separator is always present, so the authority is all text after
            // "://", including any path.
            var authority = schemeSeparatorIndex >= 0
                ? url[(schemeSeparatorIndex + 3)..]
                : url;
            bool hasPortInUrl;

            // A bracketed IPv6 host has colons of its own, so only a colon right after the closing
            // bracket counts as a port: [::1]:8080 has one and [::1] has none.
            if (authority.StartsWith("["))
            {
                var closeBracket = authority.IndexOf(']');
                hasPortInUrl = closeBracket > 0 && closeBracket + 1 < authority.Length && authority[closeBracket + 1] == ':';
            }
            else
            {
                // For any other host, any colon after the scheme is taken as a port separator.
                var colonIndex = authority.IndexOf(':');
                hasPortInUrl = colonIndex >= 0;
            }

            // A port of 0 or less, or KoristiPort switched off, leaves the URL without a port.
            if (hub.KoristiPort && hub.HubPort > 0 && !hasPortInUrl)
            {
                url += $":{hub.HubPort}";
            }

            return url;
        }

        private async Task PingHubAsync()
        {
            // The in-progress flag stops overlapping pings from repeated clicks, and a missing hub
            // address makes this a no-op.
            if (string.IsNullOrWhiteSpace(HubUrl) || _hubPingInProgress) return;
            _hubPingInProgress = true;
            // Clearing the result tuple (success, elapsed ms, error) lets the markup drop the
            // previous outcome while this ping runs.
            _hubPingResult = (null, null, null);
            try
            {
                // One five-second token covers both attempts, so a HEAD fallback only gets
                // whatever time the failed GET left.
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                var sw = Stopwatch.StartNew();
                // Try GET first
                HttpResponseMessage? resp = null;
                try
                {
                    // Any HTTP response counts as reachable, whatever its status code; only
                    // exceptions, timeouts included, count as failures.
                    resp = await Http.GetAsync(HubUrl, cts.Token);
                }
                catch
                {
                    // Fallback to HEAD if GET fails (some servers block GET)
                    try
                    {
                        using var head = new HttpRequestMessage(HttpMethod.Head, HubUrl);
                        resp = await Http.SendAsync(head, cts.Token);
                    }
                    catch (Exception ex)
                    {
                        // Both requests failed. The elapsed time is still reported, together with
                        // the HEAD error text, and the GET error is dropped.
                        sw.Stop();
                        _hubPingResult = (false, sw.ElapsedMilliseconds, ex.Message);
                        return;
                    }
                }
                sw.Stop();
                _hubPingResult = resp != null ? (true, sw.ElapsedMilliseconds, null) : (false, sw.ElapsedMilliseconds, "Nema odgovora");
                resp?.Dispose();
            }
            catch (Exception ex)
            {
                // Only errors outside the two request attempts land here, so no elapsed time is
                // reported.
                _hubPingResult = (false, null, ex.Message);
            }
            finally
            {
                // Clearing the flag in finally re-enables pinging on every exit path, including
                // the early return; InvokeAsync runs the re-render on the component's dispatcher.
                _hubPingInProgress = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        // ============================================================
        // Ftp servers
        // ============================================================
        /// <summary>
        /// Setituje FTP timer
        /// </summary>
        private void SetupFtpMessageTimer()
        {
            // System.Timers.Timer fires on a thread-pool thread, hence the InvokeAsync in the
            // handler; with AutoReset off it fires once per Start, four seconds later.
            _ftpMessageTimer = new System.Timers.Timer(4000);
            _ftpMessageTimer.Elapsed += async (_, _) => await ClearFtpTestResult();
            _ftpMessageTimer.AutoReset = false;
        }

        /// <summary>
        /// Čisti FTP test result
        /// </summary>
        /// <returns></returns>
        private async Task ClearFtpTestResult()
        {
            // Runs on the component's dispatcher so that the field change and the re-render do not
            // race the renderer.
            await InvokeAsync(() =>
            {
                _lastTestResult = null;
                StateHasChanged();
            });
        }

        // ============================================================
        // KONFIG PORUKE
        // ============================================================

        /// <summary>
        /// Postavlja tajmer za uklanajnje poruke
        /// </summary>
        private void SetupMessageTimer()
        {
            // Uses the same one-shot pattern as the FTP timer, but clears the success and error
            // messages.
            _messageTimer = new System.Timers.Timer(4000);
            _messageTimer.Elapsed += async (_, _) => await ClearMessages();
            _messageTimer.AutoReset = false;
        }

        /// <summary>
        /// Čisti poruku
        /// </summary>
        /// <returns></returns>
        private async Task ClearMessages()
        {
            await InvokeAsync(() =>
            {
                // Both messages are cleared together, so an error shown just before a success also
                // disappears when the timer fires.
                _errorMessage = null;
                _successMessage = null;
                StateHasChanged();
            });
        }

        /// <summary>
        /// Prikazuje poruku
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isError"></param>
        private void ShowMessage(string message, bool isError = false)
        {
            // Only the field for the given kind is set; the other keeps any earlier text until the
            // timer clears both.
            if (isError)
                _errorMessage = message;
            else
                _successMessage = message;

            // Calling Stop and then Start restarts the countdown, so the newest message gets a
            // full four seconds even if an older one was showing.
            _messageTimer?.Stop();
            _messageTimer?.Start();
            // Called directly, so this must run on the component's dispatcher, as event handlers
            // and lifecycle methods do.
            StateHasChanged();
        }

        // ============================================================
        // CONFIGURATIONS
        // ============================================================
        private async Task LoadConfigurations()
        {
            try
            {
                // On failure the previous list is kept; before the first success it stays null and
                // the counts read 0.
                _configurations = await ConfigurationService.GetConfigurations();
            }
            catch (Exception ex)
            {
                ShowMessage("Greška prilikom učitavanja konfiguracija.", true);
                Log.Error(ex, "Error loading configurations");
            }
        }

        private void StartAddFtp()
        {
            // Id 0 marks a new server, which SaveFtp uses to choose add over update; port 21 is
            // the plain FTP default.
            _editFtp = new FtpModel { Id = 0, Port = 21, EnableDelete = true };
        }

        private void StartEditFtp(FtpModel server)
        {
            // Copy model so we don't edit the original; decrypt password for editing
            _editFtp = new FtpModel
            {
                Id             = server.Id,
                Name           = server.Name,
                Address        = server.Address,
                Port           = server.Port,
                Username       = server.Username,
                // Password stored encrypted in DB — show decrypted in edit form
                Password       = EncryptionService.Decrypt(server.Password),
                Encryption     = server.Encryption,
                EnableDelete   = server.EnableDelete
            };
        }

        private async Task SaveFtp()
        {
            try
            {
                // Add versus update depends only on Id, so an edit copy must carry the original
                // Id.
                if (_editFtp.Id == 0)
                {
                    await FtpService.AddServerAsync(_editFtp);
                    ShowMessage("FTP server " + _editFtp.Name + " je uspešno dodat.", false);
                }
                else
                {
                    await FtpService.UpdateServerAsync(_editFtp);
                    ShowMessage("FTP server " + _editFtp.Name + " je uspešno izmenjen.", false);
                }
                // The shared static list is reloaded from the service on both paths, so the new or
                // changed server shows up here and for any other reader of Globalne.FtpServers.
                Globalne.FtpServers = await FtpService.GetAllServersAsync();
                await JS.InvokeVoidAsync("eval", "bootstrap.Modal.getInstance(document.querySelector('#ftpModal')).hide()");
            }
            catch (Exception ex)
            {
                // The exception text is shown to the user here, while the configuration handlers
                // show a fixed message.
                ShowMessage($"Greška prilikom čuvanja FTP servera: {ex.Message}", true);
                Log.Error(ex, "Error saving FTP server");
            }
        }

        private async Task DeleteFtp(int id)
        {
            try
            {
                // Uses the browser's blocking confirm dialog; cancelling returns before any
                // service call is made.
                var ok = await JS.InvokeAsync<bool>("confirm", "Da li ste sigurno da želite da obrišete ovaj FTP server?");
                if (!ok) return;

                await FtpService.DeleteServerAsync(id);
                ShowMessage("FTP server je uspešno obrisan.", false);
                Globalne.FtpServers = await FtpService.GetAllServersAsync();
                await JS.InvokeVoidAsync("eval", "bootstrap.Modal.getInstance(document.querySelector('#ftpModal')).hide()");
            }
            catch (Exception ex)
            {
                ShowMessage($"Greška prilikom brisanja FTP servera: {ex.Message}", true);
                Log.Error(ex, "Error deleting FTP server");
            }
        }

        private void StartEdit(ConfigurationModel config)
        {
            // Copies every field, so edits in the modal stay off the listed configuration until
            // SaveEdit succeeds and the list is reloaded.
            _editConfig = new ConfigurationModel
            {
                Id = config.Id,
                Label = config.Label,
                ClientKey = config.ClientKey,
                IsActive = config.IsActive,
                HotelierClientFolder = config.HotelierClientFolder,
                HotelierDatabase = config.HotelierDatabase,
                BackupFolder = config.BackupFolder,
                IsHost = config.IsHost,
                HostPort = config.HostPort,
                HotelierServerFolder = config.HotelierServerFolder
            };
        }

        private async Task SaveEdit()
        {
            try
            {
                // The list is reloaded from the service rather than patched, so the page shows
                // what was stored; the modal closes before the success message appears.
                await ConfigurationService.UpdateConfigurations(_editConfig);
                await LoadConfigurations();
                await JS.InvokeVoidAsync("eval", "bootstrap.Modal.getInstance(document.querySelector('#editModal')).hide()");
                ShowMessage($"Konfiguracija - {_editConfig.Label} - je uspešno sačuvana.", false);
            }
            catch (Exception ex)
            {
                ShowMessage("Greška prilikom čuvanja konfiguracije.", true);
                Log.Error(ex, "Error saving configuration");
            }
        }

        private void StartAdd()
        {
            // Starts from an active, non-host configuration with no key and no paths.
            _newConfig = new ConfigurationModel
            {
                Label = string.Empty,
                ClientKey = null,
                IsActive = true,
                HotelierClientFolder = null,
                HotelierDatabase = null,
                BackupFolder = null,
                IsHost = false,
                HostPort = null,
                HotelierServerFolder = null
            };
            // Goes through the binding setter, where empty text sets ClientKey to null.
            _clientKeyInputNew = string.Empty;
        }

        private async Task SaveAdd()
        {
            try
            {
                var created = await ConfigurationService.AddConnection(_newConfig);
                // A null result or a non-positive Id means the service refused the row; the modal
                // stays open so the user can correct the input.
                if (created != null && created.Id > 0)
                {
                    await LoadConfigurations();
                    await JS.InvokeVoidAsync("eval", "bootstrap.Modal.getInstance(document.querySelector('#addModal')).hide()");
                    ShowMessage($"Konfiguracija - {created.Label} - je uspešno dodata.", false);
                }
                else
                {
                    ShowMessage("Greška: Konfiguracija nije dodata (proverite da li već postoji isti Label ili Client Key).", true);
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Greška prilikom dodavanja konfiguracije.", true);
                Log.Error(ex, "Error adding configuration");
            }
        }

        // =========================
        // File/Folder Picker (Blazor)
        // =========================
        private void ShowPicker(PickerTarget target, bool selectsFile, string? initialPath, string title, IEnumerable<string>? allowedExts = null)
        {
            // Picker state is overwritten, not merged, so each open forgets the previous target,
            // filter and pending file.
            _pickerTarget = target;
            _pickerSelectsFile = selectsFile;
            _pickerTitle = title;
            _pickerPendingFile = null;
            // Filters are normalized into a case-insensitive set. Null means no filter was given,
            // and LoadFsEntries then falls back to its built-in extension list.
            _pickerAllowedExts = allowedExts != null
                ? new HashSet<string>(allowedExts.Select(NormalizeExt), StringComparer.OrdinalIgnoreCase)
                : null;

            if (!string.IsNullOrWhiteSpace(initialPath))
            {
                try
                {
                    // Start location: when picking a file, the folder of an existing file with
                    // that file pre-selected, otherwise the folder SafeDirOf returns; when picking
                    // a folder, that folder itself. Anything missing or throwing falls back to the
                    // drive list.
                    if (selectsFile)
                    {
                        // Za filter podatke - startuj u folderu fajla ako postoji, inače fallback
                        if (string.IsNullOrWhiteSpace(initialPath) == false && System.IO.File.Exists(initialPath))
                        {
                            var dir = Path.GetDirectoryName(initialPath);
                            if (!string.IsNullOrWhiteSpace(dir) && Directory.Exists(dir))
                            {
                                _pickerDriveMode = false;
                                _pickerCurrentPath = dir;
                                LoadFsEntries();
                                _pickerPendingFile = initialPath; // Auto-selektuj prethodno izabrani fajl
                            }
                            else
                            {
                                EnterDriveMode();
                            }
                        }
                        else {
                            // The file does not exist, so the picker starts in its parent folder
                            // if there is one, else in the common application data folder returned
                            // by SafeDirOf.
                            var safeDir = SafeDirOf(initialPath);
                            if (System.IO.Directory.Exists(safeDir))
                            {
                                _pickerDriveMode = false;
                                _pickerCurrentPath = safeDir;
                                LoadFsEntries();
                            }
                            else
                            {
                                EnterDriveMode();
                            }
                        }
                    }
                    else
                    {
                        // For folder selection, we start either at the suggested path or at drives view
                        if (Directory.Exists(initialPath))
                        {
                            _pickerDriveMode = false;
                            _pickerCurrentPath = initialPath;
                            LoadFsEntries();
                        }
                        else
                        {
                            EnterDriveMode();
                        }
                    }
                }
                catch
                {
                    EnterDriveMode();
                }
            }
            else
            {
                EnterDriveMode();
            }

            _pickerVisible = true;
            StateHasChanged();
        }
        /// <summary>
        /// Turns a bare extension into lower-case dotted form, so "fdb" and ".FDB" both give
        /// ".fdb". A value with a dot elsewhere, such as "gbak.exe", is only lowercased and kept
        /// whole; blank input gives an empty string.
        /// </summary>
        private static string NormalizeExt(string extOrName)
        {
            var s = extOrName.Trim();
            if (s.Length == 0) return s;
            if (!s.Contains('.') || (s.StartsWith('.') && s.Count(c => c == '.') == 1 && s.LastIndexOf('.') == 0))
            {
                s = s.TrimStart('.');
                return "." + s.ToLowerInvariant();
            }
            return s.ToLowerInvariant();
        }

        private void EnterDriveMode()
        {
            // Both lists are cleared first, so the markup never shows stale folder entries beside
            // the drives.
            _pickerDriveMode = true;
            _pickerFsItems.Clear();
            _pickerDrives.Clear();
            try
            {
                // Only drives that are ready and either fixed or removable are listed, so network
                // drives, optical drives and drives without media are left out.
                foreach (var d in DriveInfo.GetDrives().Where(d => d.IsReady &&
                        (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)))
                {
                    // An empty volume label is shown as "Drive"; the root path still tells drives
                    // apart.
                    var label = string.IsNullOrWhiteSpace(d.VolumeLabel) ? "Drive" : d.VolumeLabel;
                    _pickerDrives.Add(new DriveVm(d.RootDirectory.FullName, label));
                }
            }
            catch { /* ignore */ }
            // Nothing sits above the drive list, so going up is disabled.
            _pickerCanGoUp = false;
        }

        private void ReturnToDrives()
        {
            EnterDriveMode();
        }

        private void OpenDrive(string root)
        {
            // A drive that has vanished since it was listed is ignored, and the drive list stays
            // shown.
            if (!Directory.Exists(root)) return;
            _pickerDriveMode = false;
            _pickerCurrentPath = root;
            LoadFsEntries();
        }

        /// <summary>
        /// Hidden, system, reparse-point and dot-prefixed entries are skipped, which keeps
        /// junctions and links out of the tree; an entry whose attributes cannot be read is hidden
        /// as well.
        /// </summary>
        private static bool IsVisibleFs(FileSystemInfo fsi)
        {
            try
            {
                var attrs = fsi.Attributes;
                if ((attrs & FileAttributes.Hidden) != 0) return false;
                if ((attrs & FileAttributes.System) != 0) return false;
                if ((attrs & FileAttributes.ReparsePoint) != 0) return false;
                if (fsi.Name.StartsWith(".")) return false;
                return true;
            }
            catch { return false; }
        }

        private void LoadFsEntries()
        {
            // There is nothing to list in drive mode; the drive list is built by EnterDriveMode
            // instead.
            if (_pickerDriveMode) return;

            _pickerFsItems.Clear();

            try
            {
                // A missing folder leaves the list empty and returns before UpdateCanGoUp, so the
                // up flag keeps its previous value.
                if (!Directory.Exists(_pickerCurrentPath))
                    return;

                // Folders come first, then files, each in enumeration order; when picking a
                // folder, only folders are listed.
                foreach (var d in Directory.EnumerateDirectories(_pickerCurrentPath))
                {
                    DirectoryInfo di;
                    try { di = new DirectoryInfo(d); } catch { continue; }
                    if (!IsVisibleFs(di)) continue;
                    _pickerFsItems.Add(new FileSystemEntryVm(di.Name, di.FullName, true, null));
                }

                if (_pickerSelectsFile)
                {
                    var files = Directory.EnumerateFiles(_pickerCurrentPath);
                    foreach (var f in files)
                    {
                        FileInfo fi;
                        try { fi = new FileInfo(f); } catch { continue; }
                        if (!IsVisibleFs(fi)) continue;

                        // A non-empty filter set decides which files are shown; without one, a
                        // built-in list of database and executable extensions is used.
                        if (_pickerAllowedExts is { Count: > 0 })
                        {
                            var ext = fi.Extension ?? string.Empty;
                            if (!_pickerAllowedExts.Contains(ext)) continue;
                        }
                        else
                        {
                            var extQuick = new[] { ".fdb", ".gdb", ".ib", ".db", ".sqlite", ".exe" };
                            if (!extQuick.Contains(fi.Extension, StringComparer.OrdinalIgnoreCase)) continue;
                        }
                        // File entries carry their length in bytes, while folder entries carry
                        // null.
                        _pickerFsItems.Add(new FileSystemEntryVm(fi.Name, fi.FullName, false, fi.Length));
                    }
                }
            }
            catch { /* ignore IO errors */ }

            // Reached after a full listing, or after a partial one when enumeration threw midway
            // and left only the entries added so far.
            UpdateCanGoUp();
        }

        private void UpdateCanGoUp()
        {
            if (_pickerDriveMode)
            {
                _pickerCanGoUp = false;
                return;
            }

            try
            {
                // Compares the path with its root after dropping trailing separators. At C:\ both
                // sides become C: and going up is disabled, while C:\Data against root C:\ enables
                // it.
                var root = Path.GetPathRoot(_pickerCurrentPath) ?? _pickerCurrentPath;
                _pickerCanGoUp = !string.Equals(root.TrimEnd('\\', '/'), _pickerCurrentPath.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                _pickerCanGoUp = false;
            }
        }

        private void OpenDir(string fullPath)
        {
            if (!Directory.Exists(fullPath)) return;
            _pickerCurrentPath = fullPath;
            LoadFsEntries();
        }

        private void GoUp()
        {
            if (_pickerDriveMode) return;

            if (!_pickerCanGoUp)
            {
                // At drive root — show drives like Explorer
                EnterDriveMode();
                return;
            }

            try
            {
                // GetParent works on the path text; a failure, or a null parent, ends in the drive
                // list.
                var parent = Directory.GetParent(_pickerCurrentPath);
                if (parent != null)
                {
                    _pickerCurrentPath = parent.FullName;
                    LoadFsEntries();
                }
                else
                {
                    // No parent (already at drive root) — show drives
                    EnterDriveMode();
                }
            }
            catch
            {
                EnterDriveMode();
            }
        }

        private void SelectFile(string path)
        {
            // Only records the choice; nothing is written to a model until ConfirmFileSelection
            // runs.
            _pickerPendingFile = path;
        }

        private void ConfirmFileSelection()
        {
            // Handle FILE-selection targets
            if (string.IsNullOrWhiteSpace(_pickerPendingFile)) return;

            // The pending file goes to the new or the edited configuration according to
            // _isPickingForNew, while the gbak target always writes to the OSTALO edit model.
            // Other targets are ignored, but the picker still closes.
            switch (_pickerTarget)
            {
                case PickerTarget.HotelierDatabase:
                    if (_isPickingForNew)
                        _newConfig.HotelierDatabase = _pickerPendingFile;
                    else
                        _editConfig.HotelierDatabase = _pickerPendingFile;
                    break;
                case PickerTarget.Gbak:
                    _ostaloEdit.GbakPath = _pickerPendingFile;
                    break;
            }

            HidePicker();
        }

        private void ConfirmFolderSelection()
        {
            // Handle FOLDER-selection targets
            if (string.IsNullOrWhiteSpace(_pickerCurrentPath)) return;

            // The folder currently being browsed is the one chosen, so no entry has to be selected
            // first.
            switch (_pickerTarget)
            {
                case PickerTarget.HotelierClientFolder:
                    if (_isPickingForNew)
                        _newConfig.HotelierClientFolder = _pickerCurrentPath;
                    else
                        _editConfig.HotelierClientFolder = _pickerCurrentPath;
                    break;

                case PickerTarget.BackupFolder:
                    if (_isPickingForNew)
                        _newConfig.BackupFolder = _pickerCurrentPath;
                    else
                        _editConfig.BackupFolder = _pickerCurrentPath;
                    break;

                case PickerTarget.HotelierServerFolder:
                    if (_isPickingForNew)
                        _newConfig.HotelierServerFolder = _pickerCurrentPath;
                    else
                        _editConfig.HotelierServerFolder = _pickerCurrentPath;
                    break;
            }

            HidePicker();
        }

        private void HidePicker()
        {
            // Returns the picker to its closed state, with drive mode on and both lists empty, so
            // the next ShowPicker starts clean; _pickerCurrentPath is left as it was.
            _pickerVisible = false;
            _pickerTarget = PickerTarget.None;
            _pickerPendingFile = null;
            _pickerFsItems.Clear();
            _pickerDrives.Clear();
            _pickerDriveMode = true;
            _pickerCanGoUp = false;
            _pickerAllowedExts = null;
        }

        /// <summary>
        /// Returns the parent folder of path when it exists, else the common application data
        /// folder; errors from a malformed path lead to the same fallback.
        /// </summary>
        private static string SafeDirOf(string path)
        {
            try
            {
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrWhiteSpace(dir) && Directory.Exists(dir)) return dir!;
            }
            catch { }
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        // BUTTON handlers:
        private void IzaberiClientFolder()
        {
            // Each button sets _isPickingForNew before opening the picker, so the Confirm methods
            // write into the edit model from these handlers and into the new model from the *New
            // handlers.
            _isPickingForNew = false;
            ShowPicker(PickerTarget.HotelierClientFolder, selectsFile: false, initialPath: _editConfig.HotelierClientFolder, title: "Izaberite client folder hoteliera!", allowedExts: null);
        }

        private void IzaberiHotelierDatabase()
        {
            _isPickingForNew = false;
            // The database picker shows only .fdb files and pre-selects the current file when it
            // still exists.
            ShowPicker(PickerTarget.HotelierDatabase, selectsFile: true, initialPath: _editConfig.HotelierDatabase, title: "Izaberite bazu hoteliera!", allowedExts: new[] { ".fdb" });
        }

        private void IzaberiBackupFolder()
        {
            _isPickingForNew = false;
            ShowPicker(PickerTarget.BackupFolder, selectsFile: false, initialPath: _editConfig.BackupFolder, title: "Izaberite backup folder!", allowedExts: null);
        }

        private void IzaberiServerFolder()
        {
            _isPickingForNew = false;
            ShowPicker(PickerTarget.HotelierServerFolder, selectsFile: false, initialPath: _editConfig.HotelierServerFolder, title: "Izaberite server folder hoteliera!", allowedExts: null);
        }

        private void IzaberiClientFolderNew()
        {
            _isPickingForNew = true;
            ShowPicker(PickerTarget.HotelierClientFolder, selectsFile: false, initialPath: _newConfig.HotelierClientFolder, title: "Izaberite client folder hoteliera!", allowedExts: null);
        }

        private void IzaberiServerFolderNew()
        {
            _isPickingForNew = true;
            ShowPicker(PickerTarget.HotelierServerFolder, selectsFile: false, initialPath: _newConfig.HotelierServerFolder, title: "Izaberite server folder hoteliera!", allowedExts: null);
        }

        private void IzaberiHotelierDatabaseNew()
        {
            _isPickingForNew = true;
            ShowPicker(PickerTarget.HotelierDatabase, selectsFile: true, initialPath: _newConfig.HotelierDatabase, title: "Izaberite bazu hoteliera!", allowedExts: new[] { ".fdb" });
        }

        private void IzaberiBackupFolderNew()
        {
            _isPickingForNew = true;
            ShowPicker(PickerTarget.BackupFolder, selectsFile: false, initialPath: _newConfig.BackupFolder, title: "Izaberite backup folder!", allowedExts: null);
        }

        private void IzaberiGbakFajl()
        {
            // Leaves _isPickingForNew unchanged, since the gbak target never reads it.
            ShowPicker(PickerTarget.Gbak, selectsFile: true, initialPath: _ostaloEdit.GbakPath, title: "Izaberite gbak.exe fajl", allowedExts: new[] { ".exe" });
        }

        // ============================================================
        // OSTALO CONFIG
        // ============================================================

        private async Task LoadOstalo()
        {
            try
            {
                // On failure _ostalo keeps its previous value and the error is reported.
                _ostalo = await OstaloService.GetAsync();
            }
            catch (Exception ex)
            {
                ShowMessage("Greška prilikom učitavanja OSTALO podešavanja.", true);
                Serilog.Log.Error(ex, "Error loading Ostalo configuration");
            }
        }

        private async Task SaveOstalo()
        {
            try
            {
                // Encrypt password for DB storage
                string encPwd = EncryptionService.Encrypt(_ostaloEdit?.DatabasePassword) ?? string.Empty;

                // A fresh model carries the encrypted password, so _ostaloEdit keeps the plaintext
                // for the open form and only ciphertext goes to the service.
                OstaloModel model = new OstaloModel
                {
                    Id = _ostaloEdit.Id,
                    GbakPath = _ostaloEdit.GbakPath,
                    DatabaseUsername = _ostaloEdit.DatabaseUsername,
                    DatabasePassword = encPwd,
                    DatabasePort = _ostaloEdit.DatabasePort
                };

                var saved = await OstaloService.UpsertAsync(model);
                // As with the hub, only a positive Id counts as saved; on failure nothing is
                // reloaded and the edit model stays as typed.
                if (saved != null && saved.Id > 0)
                {
                    // Reloading gives _ostalo the stored record, with its encrypted password,
                    // before that record is published.
                    await LoadOstalo();
                    // Keep original in-memory password as decrypted
                    _originalOstaloPassword = _ostaloEdit.DatabasePassword;
                    ShowMessage("OSTALO podešavanja su uspešno sačuvana.", false);
                    await JS.InvokeVoidAsync("eval", "bootstrap.Modal.getInstance(document.querySelector('#ostaloModal')).hide()");
                    // Publishing to the static Globalne.Ostalo makes the new settings visible to
                    // any code outside this page that reads that shared property.
                    Globalne.Ostalo = _ostalo;
                }
                else
                {
                    ShowMessage("Greška: OSTALO podešavanja nisu sačuvana.", true);
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Greška prilikom čuvanja OSTALO podešavanja.", true);
                Log.Error(ex, "Error saving Ostalo configuration");
            }
        }

        private void StartEditOstalo()
        {
            // Decrypt stored password for editing
            var dbPwd = EncryptionService.Decrypt(_ostalo?.DatabasePassword ?? string.Empty);

            _originalOstaloPassword = dbPwd;
            _changePassword = false; // Always false on open
            // Missing settings get defaults: Id 0 when nothing is stored, and port 3050 when the
            // stored port is missing or not positive.
            _ostaloEdit = new OstaloModel
            {
                Id = _ostalo?.Id ?? 0,
                GbakPath = _ostalo?.GbakPath,
                DatabaseUsername = _ostalo?.DatabaseUsername,
                // Hidden by default, show as is for edit mode
                DatabasePassword = dbPwd,
                DatabasePort = _ostalo?.DatabasePort > 0 ? _ostalo.DatabasePort : 3050
            };
        }

        /// <summary>
        /// Disposes both timers when the component is removed; either may be null if initialization
        /// never reached its setup.
        /// </summary>
        public void Dispose()
        {
            _messageTimer?.Dispose();
            _ftpMessageTimer?.Dispose();
        }
    }
}
