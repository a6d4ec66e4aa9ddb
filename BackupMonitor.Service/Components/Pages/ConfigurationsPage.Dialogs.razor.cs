/*
 * Handles the dialogs of the configurations page: a two-step delete confirmation, a clipboard copy
 * of the database username with brief feedback, and an FTP connection test. AskDeleteConfig must
 * run before DeleteConfigConfirmedAsync, because it stores the id and label that the delete works
 * on. CancelDeleteConfig and a successful delete return those fields to the same idle state. The
 * page also keeps edit models, injected services and state for a drive and folder picker.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service;
using Serilog;
using System.Net.Http;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;


namespace BackupMonitor.Service.Components.Pages
{
    public partial class ConfigurationsPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Stores the target and opens the dialog, clearing any error from an earlier attempt. A
        /// configuration with Id 1 never gets this far, so the dialog never opens for it.
        /// </summary>
        private void AskDeleteConfig(ConfigurationModel cfg)
        {
            if (cfg.Id == 1) return;

            _configToDeleteId = cfg.Id;
            _configToDeleteLabel = cfg.Label;
            _deleteConfigError = null;
            _showDeleteConfigConfirm = true;
        }

        /// <summary>
        /// Resets the id to 0, so a late call to DeleteConfigConfirmedAsync returns at once and
        /// deletes nothing.
        /// </summary>
        private void CancelDeleteConfig()
        {
            _showDeleteConfigConfirm = false;
            _configToDeleteId = 0;
            _configToDeleteLabel = null;
            _deleteConfigError = null;
        }

        /// <summary>
        /// Deletes the configuration queued by AskDeleteConfig. An id of 0 or less means nothing is
        /// queued. If the service returns false, the dialog stays open and shows an error. On
        /// success the dialog closes, the list reloads and a message appears. An exception becomes
        /// the dialog error text, and _deletingConfig is reset on every path.
        /// </summary>
        private async Task DeleteConfigConfirmedAsync()
        {
            if (_configToDeleteId <= 0) return;

            _deletingConfig = true;
            _deleteConfigError = null;

            try
            {
                var ok = await ConfigurationService.DeleteConfigurationAsync(_configToDeleteId);
                if (!ok)
                {
                    _deleteConfigError = "Brisanje nije uspelo (možda je konfiguracija zaštićena ili ne postoji).";
                    _deletingConfig = false;
                    return;
                }

                // ✅ zatvori modal i ažuriraj UI
                _showDeleteConfigConfirm = false;
                _deletingConfig = false;
                _configToDeleteId = 0;
                _configToDeleteLabel = null;

                // The reload runs after the dialog state is cleared, so the refreshed list is
                // drawn with the modal already closed.
                await LoadConfigurations();

                ShowMessage("Konfiguracija uspešno obrisana.");
            }
            catch (Exception ex)
            {
                _deleteConfigError = $"Greška: {ex.Message}";
                _deletingConfig = false;
            }
        }

        private async Task CopyDbUsername()
        {
            // The null-conditional check also covers a null _ostalo, so no copy is attempted and
            // no feedback flag is set.
            if (string.IsNullOrWhiteSpace(_ostalo?.DatabaseUsername))
                return;

            await JS.InvokeVoidAsync("navigator.clipboard.writeText", _ostalo.DatabaseUsername);

            _copiedDbUser = true;
            // The automatic render ran at the JS await, so the copied state is rendered here and
            // shown for about 1.5 s. The explicit re-render then clears it.
            StateHasChanged();
            await Task.Delay(1500);
            _copiedDbUser = false;

            // InvokeAsync routes this render through the component's dispatcher after the delay.
            await InvokeAsync(StateHasChanged);
        }
        [Inject] HttpClient Http { get; set; } = default!;
        [Inject] IJSRuntime JS { get; set; } = default!;
        [Inject] private IEncryptionService EncryptionService { get; set; } = default!;
        [Inject] private IFtpService FtpService { get; set; } = default!;
        [Inject] private IConfigurationService ConfigurationService { get; set; } = default!;
        [Inject] private IOstaloService OstaloService { get; set; } = default!;
        [Inject] IHubService HubConfigService { get; set; } = default!;
        [Inject] SignalRHubService signalRHubService { get; set; } = default!;
        [Inject] BackupMonitor.Data.Services.DebugModeService DebugModeService { get; set; } = default!;
        [Inject] NavigationManager NavManager { get; set; } = default!;

        /// <summary>
        /// _isTesting stops a second test from starting while one is running. Rendering before the
        /// await lets the in-progress state and the cleared result show during the call.
        /// </summary>
        private async Task TestFtpConnection()
        {
            if (_isTesting) return;

            try
            {
                _isTesting = true;
                _lastTestResult = null;
                await InvokeAsync(StateHasChanged);

                var result = await FtpService.TestFtpConnectionAsync(_editFtp.Address, _editFtp.Port, _editFtp.Username, _editFtp.Password, _editFtp.Encryption);
                _lastTestResult = result;

                // Stopping and then starting the timer makes its period begin again after each new
                // result.
                _ftpMessageTimer?.Stop();
                _ftpMessageTimer?.Start();

            }
            catch (Exception ex)
            {
                // A thrown exception is turned into the same (ok, message) shape as a normal
                // result, so the UI shows it the same way.
                _lastTestResult = (false, ex.Message);

                Log.Error(ex, "Error testing FTP connection");

                _ftpMessageTimer?.Stop();
                _ftpMessageTimer?.Start();
            }
            finally
            {
                // Runs after success or failure alike, so the test button can never stay locked.
                _isTesting = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        private ConfigurationModel _editConfig = new ConfigurationModel();

        private ConfigurationModel _newConfig = new ConfigurationModel();

        private FtpModel _editFtp = new FtpModel();

        private HubModel _hubEdit = new();

        /// <summary>
        /// All three values null means no ping has run yet.
        /// </summary>
        private (bool? Ok, long? LatencyMs, string? Error) _hubPingResult = (null, null, null);
        
        private OstaloModel _ostaloEdit = new OstaloModel();

        /// <summary>
        /// The picker opens on the drive list, with no current path.
        /// </summary>
        private bool _pickerDriveMode = true;
        private string? _pickerCurrentPath = string.Empty;

        private readonly List<FileSystemEntryVm> _pickerFsItems = new();
        private readonly List<DriveVm> _pickerDrives = new();
        private string? _pickerTitle = "Izbor";

        private record FileSystemEntryVm(string Name, string FullPath, bool IsDirectory, long? Length);
        private record DriveVm(string Root, string Label);

        private enum PickerTarget
        {
            None = 0,
            HotelierDatabase = 1,
            HotelierClientFolder = 2,
            BackupFolder = 3,
            HotelierServerFolder = 4,
            Gbak = 5,
        }

        /// <summary>
        /// The numbering differs from PickerTarget, so casting between the two maps values wrongly.
        /// HotelierClient is 0 here but HotelierClientFolder is 2 there.
        /// </summary>
        private enum TipFoldera
        {
            HotelierClient = 0,
            HotelierDatabase = 1,
            Backup = 2,
            HotelierServer = 3,
            Gbak = 4,
        }
    }
}
