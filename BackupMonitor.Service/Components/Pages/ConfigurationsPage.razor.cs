/*
 * Holds the state of the authorized, server-interactive configuration page at /config: the loaded
 * configurations, status messages with their timers, the connection-test result, the hub and
 * other-settings models, the delete-confirmation dialog, the file and folder picker, and the
 * database-password display flags. The nested attribute supplies the InteractiveServer render mode
 * for the page.
 */
using System.Security.Cryptography;
using BackupMonitor.Data;
using BackupMonitor.Data.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.EntityFrameworkCore;

namespace BackupMonitor.Service.Components.Pages
{
    [Authorize]
    [Route("/config")]
    [InteractiveServerRenderMode]
    public partial class ConfigurationsPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// The page's tabs, forms and pickers run over the server circuit.
        /// </summary>
        private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
        }

        // ================= STATE =================
        private bool _changePassword = false;
        /// <summary>
        /// Starts as an empty list rather than null, so the page can iterate it before any
        /// configurations are loaded.
        /// </summary>
        private List<ConfigurationModel> _configurations = new();
        private string? _errorMessage;
        private string? _successMessage;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so any UI change made from
        /// its handler has to go through InvokeAsync.
        /// </summary>
        private System.Timers.Timer? _messageTimer;
        private System.Timers.Timer? _ftpMessageTimer;
        /// <summary>
        /// Null means no test has run yet; otherwise it holds the outcome and an optional error
        /// text.
        /// </summary>
        private (bool Success, string? Error)? _lastTestResult;
        private bool _isTesting = false;
        private bool _isPickingForNew = false;
        private HubModel _hub = new();
        private OstaloModel _ostalo = new();

        // ================= OSTALO HELPERS =================
        private string? _originalOstaloPassword;

        private bool _hubPingInProgress = false;

        // ================= FOLDER TYPE =================
        private readonly TipFoldera _tipFoldera = new();

        // ================= DELETE CONFIG =================
        private bool _showDeleteConfigConfirm = false;
        /// <summary>
        /// Id 0 and an empty label mean no configuration is queued for deletion.
        /// </summary>
        private int _configToDeleteId = 0;
        private string _configToDeleteLabel = string.Empty;
        private bool _deletingConfig = false;
        private string? _deleteConfigError = null;

        // ================= FILE PICKER =================
        private PickerTarget _pickerTarget = PickerTarget.None;
        private bool _pickerVisible = false;
        private bool _pickerCanGoUp = false;
        /// <summary>
        /// Null means the picker has no file chosen yet.
        /// </summary>
        private string? _pickerPendingFile = null;
        private bool _pickerSelectsFile = false;
        private HashSet<string>? _pickerAllowedExts = null;

        // ================= DB PASSWORD =================
        private bool _showDbPassword = false;
        private bool _copiedDbUser = false;
    }
}
