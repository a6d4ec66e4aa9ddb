/*
 * Renders a card for one configuration's scheduled backup and handles the actions on it with
 * hand-built render trees: a summary, an edit modal with times and FTP servers, a server-side file
 * picker, a history list, and restore views. The saved settings live in _model. The edit modal
 * works on a deep copy in _work, which is validated, normalized and sent to BackupConfigService
 * only when the user saves. Progress of a run is read from the shared static Globalne and
 * GlobalneProgress stores. Their change events trigger re-renders, and a one-second timer also
 * polls while the edit modal is open. Restore picks a zip from the configuration's backup folder
 * and extracts it beside the zip, then either rebuilds an .fdb from an .fbk dump with gbak.exe or
 * points at an extracted SQLite file or SQL dump. Timers, static events and process output
 * callbacks can run off the render thread, so they reach the UI through InvokeAsync.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Serilog;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;

namespace BackupMonitor.Service.Components
{
    /// <summary>
    /// Implements IDisposable because it subscribes to two static events and owns timers and a
    /// cancellation source; Dispose is where those subscriptions are removed and the status timer
    /// and hide countdown are stopped.
    /// </summary>
    public class BackupConfigCard : ComponentBase, IDisposable
    {
        /// <summary>
        /// Valueless attribute name added to every element built below. The same name is also
        /// written inside the static markup strings, so style rules keyed on it reach both kinds of
        /// output.
        /// </summary>
        private const string CssScope = "b-yveff1rda9";

        /// <summary>
        /// Saved settings as last loaded or as returned by the service after a save. Null means
        /// this configuration has no backup record yet, and the card then shows only the add
        /// button.
        /// </summary>
        private BackupModel _model;
        /// <summary>
        /// Copy that the edit modal binds to: a Clone of _model when editing, or fresh defaults
        /// when adding. It is null while the modal is closed and replaces _model only after a
        /// successful save.
        /// </summary>
        private BackupModel _work;
        /// <summary>
        /// Guards the one-time model load in OnParametersSetAsync, so a second parameter set
        /// arriving during the load does not start another one.
        /// </summary>
        private bool _loading;
        /// <summary>
        /// True during create, update or delete; disables the modal's save, cancel and delete
        /// buttons so the same request is not sent twice.
        /// </summary>
        private bool _saving;
        private bool _showModal;

        /// <summary>
        /// True from a click on the manual backup button until ManualBackupAsync stops polling.
        /// Together with the scheduler's own running flag it makes up IsBusy.
        /// </summary>
        private bool _manualRunning;
        private string _manualBackupError;
        /// <summary>
        /// Raised on a run's start and lowered five seconds after its end by the status timer and
        /// the hide countdown.
        /// </summary>
        private bool _showProgress;
        /// <summary>
        /// Polls IsBusy once per second while the edit modal is open. EnsureStatusTimer creates it;
        /// StopStatusTimer and Dispose release it.
        /// </summary>
        private System.Threading.Timer _statusTimer;
        /// <summary>
        /// IsBusy as seen on the previous timer tick, so the timer acts only on changes: idle to
        /// busy and busy to idle.
        /// </summary>
        private bool _wasRunning;
        /// <summary>
        /// Cancels the pending five-second countdown that hides progress after a run; a new source
        /// replaces it each time a countdown starts.
        /// </summary>
        private CancellationTokenSource _progressHideCts;

        private bool _timeModalVisible;
        /// <summary>
        /// Chooses, when the time modal is saved, between appending a new time and changing
        /// _timeEditRef in place.
        /// </summary>
        private bool _timeEditAddMode;
        /// <summary>
        /// The very BackupTimeModel instance inside _work.Times that is being edited. Saving writes
        /// through this reference, and the duplicate check skips it by reference identity.
        /// </summary>
        private BackupTimeModel _timeEditRef;
        /// <summary>
        /// Scratch object that carries the entered time from the input into the list on save; it is
        /// never added to the list itself.
        /// </summary>
        private BackupTimeModel _timeModalValue = new();
        private string _timeModalError;
        /// <summary>
        /// Value bound to the time input. It stays null until a time is entered, and while it is
        /// null the modal's save button is disabled.
        /// </summary>
        private TimeOnly? _timeModalTimeValue;
        /// <summary>
        /// Validation and save errors listed at the top of the edit modal. It is cleared before
        /// each validation and by ResetState.
        /// </summary>
        private readonly List<string> _errors = new();

        /// <summary>
        /// Says what the next confirmed file fills: the ENU or BackOffice path in _work, or a zip
        /// that starts a restore. None while the picker is hidden.
        /// </summary>
        private FilePickTarget _filePickerTarget = FilePickTarget.None;
        private bool _filePickerVisible;
        private bool _driveMode = true; // kad je true - prikazujemo disk-ove, kad je false prikazujemo sadržaj tog diska, bez mogucnosti da se vraca unazad na zeljeni disk
        /// <summary>
        /// Folder listed while not in drive mode; the picker shows it in the path line.
        /// </summary>
        private string _currentBrowsePath = string.Empty;
        /// <summary>
        /// False at a drive root, where the up button is disabled, and always false in drive mode.
        /// </summary>
        private bool _canGoUp;
        /// <summary>
        /// Full path of the highlighted file. Confirming copies it to the target field, and the
        /// confirm button is disabled while it is empty.
        /// </summary>
        private string _pendingSelectedFile;
        private readonly List<FileSystemEntryVm> _fsItems = new();
        private readonly List<DriveVm> _drives = new();
        /// <summary>
        /// Extensions, with their leading dot, that a file needs in order to be listed. They are
        /// compared case-insensitively and replaced on every ShowFilePicker call.
        /// </summary>
        private string[] _allowedExtensions = new[] { ".fdb", ".db" };
        /// <summary>
        /// When true, files are listed newest first by last write time. Folders are still listed
        /// before files, in enumeration order.
        /// </summary>
        private bool _sortFilesByDateDesc;

        /// <summary>
        /// Set by RestoreFromBackupAsync so that confirming a zip in the picker runs a restore on
        /// it.
        /// </summary>
        private bool _restoreAfterPick;
        private bool _historyModalVisible;
        private bool _historyLoading;
        /// <summary>
        /// Rows from the last history load, newest first, at most 300; emptied when the history
        /// modal closes.
        /// </summary>
        private List<BackupHistoryModel> _history = new();
        /// <summary>
        /// Local time of the newest history row for this backup; null when there is none, nothing
        /// is saved, or the lookup failed.
        /// </summary>
        private DateTime? _lastBackupLocal;
        /// <summary>
        /// Time of the last throttled step in BumpRestoreProgressToward. Starting at MinValue lets
        /// the first bump through at once.
        /// </summary>
        private DateTime _lastProgressBumpUtc = DateTime.MinValue;

        /// <summary>
        /// True while a restore runs. It disables the restore button and the verbose modal's close
        /// buttons, hides the result alerts, and makes the progress ticker stop itself once it
        /// turns false.
        /// </summary>
        private bool _restoreRunning;
        private string _restoreError;

        /// <summary>
        /// Content of the simple message modal that ShowRestoreModal fills. When a path is set, it
        /// is shown as a link opened through OpenOnClientAsync.
        /// </summary>
        private bool _restoreMsgModalVisible;
        private string _restoreMsgTitle;
        private string _restoreMsgText;
        private string _restoreMsgPath;

        /// <summary>
        /// Visibility of the verbose restore modal. The percent and phase fields below drive its
        /// bar and heading, and the log is listed under them.
        /// </summary>
        private bool _restoreVerboseVisible;
        private int _restorePercent;
        private string _restorePhase;

        /// <summary>
        /// Restore log lines. A concurrent queue is used because gbak output callbacks append from
        /// thread-pool threads while rendering reads a snapshot; AppendRestoreLog keeps it at 1000
        /// lines or fewer.
        /// </summary>
        private readonly ConcurrentQueue<string> _restoreLog = new();

        /// <summary>
        /// Captured reference to the log container. It is passed to the page script's scroll
        /// function so the newest lines stay in view.
        /// </summary>
        private ElementReference _restoreLogEl;
        /// <summary>
        /// Timer that moves _restorePercent toward _restoreTickerCap while gbak runs, so the bar
        /// keeps moving during that long step.
        /// </summary>
        private System.Threading.Timer? _restoreTicker;
        /// <summary>
        /// Ceiling and increment for the ticker. StartRestoreTicker overwrites both, and the step
        /// is never below 1.
        /// </summary>
        private int _restoreTickerCap = 88;
        private int _restoreTickerStep = 1;
        /// <summary>
        /// File to link to after a restore: the rebuilt .fdb, or the extracted SQLite file or SQL
        /// dump. The verbose modal shows it only once _restoreRunning is false.
        /// </summary>
        private string? _restoreResultPath;

        /// <summary>
        /// Target of the file picker. Zip also switches the default extension filter to .zip only.
        /// </summary>
        private enum FilePickTarget { None, Enu, Bo, Zip }

        /// <summary>
        /// Selects which configuration's backup this card loads. It is also built into element ids,
        /// so several cards on one page keep their labels tied to their own inputs.
        /// </summary>
        [Parameter] public int ConfigurationId { get; set; }
        /// <summary>
        /// Used only in the edit modal's and history modal's headings; it does not select any data.
        /// </summary>
        [Parameter] public string Label { get; set; }
        /// <summary>
        /// Supplied by the parent rather than injected. When it is null the card renders only a
        /// warning and OnParametersSetAsync loads nothing.
        /// </summary>
        [Parameter] public IBackupConfigService BackupConfigService { get; set; }
        [Inject] private IEncryptionService EncryptionService { get; set; }
        [Inject] private IBackupScheduler Scheduler { get; set; }
        /// <summary>
        /// Queried directly for the configuration's backup folder and for the backup history,
        /// without going through the backup service.
        /// </summary>
        [Inject] private AppDbContext Db { get; set; } = default!;
        [Inject] private IJSRuntime JS { get; set; } = default!;
        [Inject] private SignalRHubService signalRHubService { get; set; }
        [Inject] DebugModeService DebugModeService { get; set; }
        [Inject] private IConfigurationService ConfigurationService { get; set; }
        [Inject] private IFtpService FtpService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }

        /// <summary>
        /// Ids for the enable and FTP switches, made unique per configuration; for example,
        /// ConfigurationId 7 gives en_7 and ftp_7.
        /// </summary>
        private string _cid_en => $"en_{ConfigurationId}";
        private string _cid_ftp => $"ftp_{ConfigurationId}";
        /// <summary>
        /// True while the scheduler reports a run for the saved backup id; false whenever no model
        /// is loaded.
        /// </summary>
        private bool IsRunningNow => _model != null && Scheduler.IsRunning(_model.Id);
        /// <summary>
        /// Busy when a manual trigger is still being tracked here or when the scheduler itself is
        /// running the backup.
        /// </summary>
        private bool IsBusy => _manualRunning || IsRunningNow;
        /// <summary>
        /// Key into the shared progress and message stores: the saved label, or backup-{Id} when
        /// the label is null (Id 12 gives backup-12). Empty when no model is loaded, which
        /// CurrentProgress treats as no progress.
        /// </summary>
        private string ProgressKey => _model == null ? string.Empty : (_model.Label ?? $"backup-{_model.Id}");
        /// <summary>
        /// Structured progress of the current or last run from GlobalneProgress, or null when the
        /// key is empty or the store holds nothing for it.
        /// </summary>
        private GlobalneProgress.RunProgress CurrentProgress =>
            string.IsNullOrWhiteSpace(ProgressKey)
            ? null
            : (GlobalneProgress.ProgressByLabel.TryGetValue(ProgressKey, out var p) ? p : null);

        /// <summary>
        /// One row of the file picker. SizeBytes is null for folders, and FormatSize shows that as
        /// a dash.
        /// </summary>
        private record FileSystemEntryVm(
        string Name,
        string FullPath,
        bool IsDirectory,
        long? SizeBytes,
        DateTime? ModifiedUtc);

        /// <summary>
        /// Data for one drive button: the root path and the volume label, or Drive when the volume
        /// has none.
        /// </summary>
        private record DriveVm(string Root, string Label);


        private const string ScriptMarkup = "<script b-yveff1rda9>\r\n    window.bkpScrollToBottom = window.bkpScrollToBottom || function (el) {\r\n      try { if (el) { el.scrollTop = el.scrollHeight; } } catch (e) { }\r\n    };\r\n    \r\n    window.bkpOpenFileOrFolder = window.bkpOpenFileOrFolder || function (path) {\r\n        try {\r\n            if (!path) return;\r\n            // Build file:// URI safely\r\n            var normalized = path.replace(/\\\\/g, '/');\r\n            // If it's a Windows drive path like C:\\..., ensure we get file:///C:/...\r\n            var uri = 'file:///' + normalized.replace(/^([A-Za-z]):\\//, '$1:/');\r\n            var opened = window.open(encodeURI(uri), '_blank');\r\n\r\n            if (!opened || opened.closed || typeof opened.closed === 'undefined') {\r\n                // Likely blocked by browser policy — copy path to clipboard as fallback\r\n                if (navigator.clipboard && navigator.clipboard.writeText) {\r\n                    navigator.clipboard.writeText(path).catch(function(){});\r\n                }\r\n                alert('Browser blocked opening File Explorer. The path has been copied to clipboard:\\n' + path);\r\n            }\r\n        } catch (e) {\r\n            try {\r\n                if (navigator.clipboard && navigator.clipboard.writeText) {\r\n                    navigator.clipboard.writeText(path).catch(function(){});\r\n                }\r\n            } catch (_) {}\r\n            alert('Cannot open File Explorer. The path has been copied to clipboard:\\n' + path);\r\n        }\r\n    };\r\n</script>";

        /// <summary>
        /// Renders one of four main states: missing service, loading, no backup yet, or the
        /// summary. After that it appends each modal whose flag is set. The flags are independent,
        /// so the time modal or the file picker opens while the edit modal stays open. Every
        /// sequence number is a fixed literal per source position so the renderer can match frames
        /// between renders; a new element needs a number not used anywhere else here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (BackupConfigService == null)
            {
                builder.AddMarkupContent(0, "<div class=\"alert alert-warning p-1 m-0\" style=\"font-size:.85rem;\" b-yveff1rda9>Backup servis nije dostupan.</div>");
            }
            else if (_loading)
            {
                builder.AddMarkupContent(1, "<div class=\"text-muted\" style=\"font-size:.85rem;\" b-yveff1rda9>Učitavam bekap konfiguraciju...</div>");
            }
            else if (_model == null)
            {
                builder.OpenElement(2, "button");
                builder.AddAttribute(3, "class", "btn btn-sm btn-outline-primary");
                builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartAdd));
                builder.AddAttribute(5, CssScope);
                builder.AddContent(6, "Dodaj bekap");
                builder.CloseElement();
            }
            else
            {
                RenderSummary(builder);
            }

            // Modals are appended after the main content whatever state it is in, so an error or
            // loading message does not hide an open dialog.
            if (_showModal) RenderConfigModal(builder);
            if (_timeModalVisible) RenderTimeModal(builder);
            if (_filePickerVisible) RenderFilePicker(builder);
            if (_historyModalVisible) RenderHistoryModal(builder);
            if (_restoreMsgModalVisible) RenderRestoreMessageModal(builder);
            if (_restoreVerboseVisible) RenderRestoreVerboseModal(builder);

            // Sequence 930 is higher than every number the modals use, so the script frame keeps a
            // fixed place at the end.
            builder.AddMarkupContent(930, ScriptMarkup);
        }

        /// <summary>
        /// Read-only view of _model: enabled flag, retention counts, FTP, ENU and BackOffice
        /// details (each shown only when switched on), backup times and the last backup time. It is
        /// called only when _model is not null.
        /// </summary>
        private void RenderSummary(RenderTreeBuilder b)
        {
            b.OpenElement(7, "div");
            b.AddAttribute(8, "class", "border rounded p-2 bg-light");
            b.AddAttribute(9, "style", "font-size:.95rem; min-height:160px;");
            b.AddAttribute(10, CssScope);
            b.AddMarkupContent(11, "<div class=\"fw-semibold text-uppercase small mb-2\" style=\"font-size:0.9rem;\" b-yveff1rda9>Bekap</div>\r\n\r\n        <hr b-yveff1rda9>\r\n        ");
            b.OpenElement(12, "div");
            b.AddAttribute(13, "class", "d-flex justify-content-between align-items-start gap-2 flex-wrap");
            b.AddAttribute(14, CssScope);
            b.OpenElement(15, "div");
            b.AddAttribute(16, CssScope);

            b.OpenElement(17, "div");
            b.AddAttribute(18, "style", "font-size: 0.7rem;");
            b.AddAttribute(19, CssScope);
            b.AddMarkupContent(20, "Omogućen: ");
            b.AddContent(21, _model.Enabled ? "✅" : "❌");
            b.CloseElement();
            b.AddMarkupContent(22, "\r\n                ");

            b.OpenElement(23, "div");
            b.AddAttribute(24, "style", "font-size: 0.7rem;");
            b.AddAttribute(25, CssScope);
            b.AddContent(26, "Max broj kopija bekapa hoteliera: ");
            b.AddContent(27, _model.BrojKopija);
            b.CloseElement();
            b.AddMarkupContent(28, "\r\n                ");

            b.OpenElement(29, "div");
            b.AddAttribute(30, "style", "font-size: 0.7rem;");
            b.AddAttribute(31, CssScope);
            b.AddContent(32, "FTP: ");
            b.AddContent(33, _model.KoristiFtp ? "✅" : "❌");
            b.CloseElement();

            if (_model.KoristiFtp)
            {
                b.OpenElement(34, "div");
                b.AddAttribute(35, "style", "font-size: 0.7rem;");
                b.AddAttribute(36, CssScope);
                b.AddContent(37, "Remote folder: ");
                b.OpenElement(38, "code");
                b.AddAttribute(39, CssScope);
                b.AddContent(40, _model.RemoteFolder);
                b.CloseElement();
                b.CloseElement();
            }
            if (_model.DodajEnu)
            {
                b.OpenElement(41, "div");
                b.AddAttribute(42, "style", "font-size: 0.7rem;");
                b.AddAttribute(43, CssScope);
                b.AddContent(44, "ENU: ");
                b.OpenElement(45, "code");
                b.AddAttribute(46, CssScope);
                b.AddContent(47, _model.EnuPutanja);
                b.CloseElement();
                b.AddContent(48, " (Max. kopija: ");
                b.AddContent(49, _model.BrojKopijaEnu);
                b.AddContent(50, ")");
                b.CloseElement();
            }
            if (_model.DodajBo)
            {
                b.OpenElement(51, "div");
                b.AddAttribute(52, "style", "font-size:0.7rem;");
                b.AddAttribute(53, CssScope);
                b.AddContent(54, "BackOffice: ");
                b.OpenElement(55, "code");
                b.AddAttribute(56, CssScope);
                b.AddContent(57, _model.BoPutanja);
                b.CloseElement();
                b.AddContent(58, " (Max. kopija: ");
                b.AddContent(59, _model.BrojKopijaBo);
                b.AddContent(60, ")");
                b.CloseElement();
            }

            b.OpenElement(61, "div");
            b.AddAttribute(62, "class", "mt-1");
            b.AddAttribute(63, "style", "font-size: 0.7rem;");
            b.AddAttribute(64, CssScope);
            b.AddMarkupContent(65, "\r\n                    Vremena bekapa:\r\n");
            // A null time list and an empty one both show (nema).
            if (_model.Times == null || _model.Times.Count == 0)
            {
                b.AddMarkupContent(66, "<span b-yveff1rda9>(nema)</span>");
            }
            else
            {
                b.OpenElement(67, "span");
                b.AddAttribute(68, "class", "text-primary fw-semibold");
                b.AddAttribute(69, CssScope);
                // Sorted here only for display; the stored order of _model.Times is left as it is.
                // For example, 20:00 and 08:00 show as 08:00, 20:00.
                b.AddContent(70, string.Join(", ", _model.Times.OrderBy(t => t.Time).Select(t => t.Time.ToString("HH:mm"))));
                b.CloseElement();
            }
            b.CloseElement();
            b.AddMarkupContent(71, "\r\n                ");

            b.OpenElement(72, "div");
            b.AddAttribute(73, "class", "mt-1 text-muted");
            b.AddAttribute(74, "style", "font-size: 0.7rem;");
            b.AddAttribute(75, CssScope);
            b.AddMarkupContent(76, "\r\n                    Poslednji bekap:\r\n");
            if (_lastBackupLocal.HasValue)
            {
                b.OpenElement(77, "span");
                b.AddAttribute(78, CssScope);
                // A fixed sr-Latn-RS culture makes the date read the same whatever culture the
                // server runs with.
                b.AddContent(79, _lastBackupLocal.Value.ToString("dd.MM.yyyy. HH:mm:ss", CultureInfo.GetCultureInfo("sr-Latn-RS")));
                b.CloseElement();
            }
            else
            {
                b.AddMarkupContent(80, "<span b-yveff1rda9>(nema)</span>");
            }
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(81, "\r\n\r\n            ");

            b.OpenElement(82, "div");
            b.AddAttribute(83, "class", "d-flex justify-content-between w-100");
            b.AddAttribute(84, CssScope);
            b.OpenElement(85, "div");
            b.AddAttribute(86, CssScope);
            b.OpenElement(87, "button");
            b.AddAttribute(88, "class", "btn btn-sm btn-primary");
            b.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, StartEdit));
            b.AddAttribute(90, CssScope);
            b.AddMarkupContent(91, "\r\n                        Izmeni\r\n                    ");
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(92, "\r\n                ");

            b.OpenElement(93, "div");
            b.AddAttribute(94, "class", "d-flex align-items-center gap-2");
            b.AddAttribute(95, CssScope);
            b.OpenElement(96, "button");
            b.AddAttribute(97, "class", "btn btn-sm btn-outline-warning");
            b.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RestoreFromBackupAsync));
            // Restore needs a saved record (Id not 0) and is blocked while another restore from
            // this card is in progress.
            b.AddAttribute(99, "disabled", _model == null || _model.Id == 0 || _restoreRunning);
            b.AddAttribute(100, CssScope);
            if (_restoreRunning)
            {
                b.AddMarkupContent(101, "<span class=\"spinner-border spinner-border-sm me-1\" role=\"status\" aria-hidden=\"true\" b-yveff1rda9></span>\r\n                            ");
                b.AddMarkupContent(102, "<span b-yveff1rda9>Restauriram...</span>");
            }
            else
            {
                b.AddMarkupContent(103, "<span b-yveff1rda9>Restore from backup</span>");
            }
            b.CloseElement();
            b.AddMarkupContent(104, "\r\n                    ");
            b.OpenElement(105, "button");
            b.AddAttribute(106, "class", "btn btn-sm btn-outline-secondary");
            b.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenHistoryModalAsync));
            // History is offered only for a saved and enabled backup, even though LoadHistoryAsync
            // itself checks only the id.
            b.AddAttribute(108, "disabled", _model == null || _model.Id == 0 || !_model.Enabled);
            b.AddAttribute(109, CssScope);
            b.AddMarkupContent(110, "\r\n                        Backup log\r\n                    ");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }

        /// <summary>
        /// Edit modal around an EditForm bound to _work, with a backdrop div added after the dialog
        /// as its sibling. The delete button exists only for a record that has already been saved.
        /// </summary>
        private void RenderConfigModal(RenderTreeBuilder b)
        {
            b.OpenElement(111, "div");
            b.AddAttribute(112, "class", "modal fade show bkp-config-modal");
            b.AddAttribute(113, "style", "display:block;background:rgba(0,0,0,.35);");
            b.AddAttribute(114, "tabindex", "-1");
            b.AddAttribute(115, CssScope);
            b.OpenElement(116, "div");
            b.AddAttribute(117, "class", "modal-dialog modal-xl");
            b.AddAttribute(118, CssScope);
            b.OpenElement(119, "div");
            b.AddAttribute(120, "class", "modal-content");
            b.AddAttribute(121, CssScope);

            b.OpenElement(122, "div");
            b.AddAttribute(123, "class", "modal-header py-2 bkp-hdr");
            b.AddAttribute(124, CssScope);
            b.OpenElement(125, "h6");
            b.AddAttribute(126, "class", "modal-title mb-0 flex-grow-1");
            b.AddAttribute(127, CssScope);
            // Id 0 means an unsaved record. Otherwise the title uses the Label parameter, or the
            // work copy's label when the parameter is null; for example, a null parameter and work
            // label X give Izmena bekapa (X).
            b.AddContent(128, _work?.Id == 0 ? "Novi bekap" : "Izmena bekapa (" + (Label ?? _work?.Label) + ")");
            b.CloseElement();
            b.AddMarkupContent(129, "\r\n                    ");
            b.OpenElement(130, "div");
            b.AddAttribute(131, "class", "bkp-actions d-flex align-items-center gap-2");
            b.AddAttribute(132, CssScope);
            if (_work?.Id > 0)
            {
                b.OpenElement(133, "button");
                b.AddAttribute(134, "type", "button");
                b.AddAttribute(135, "class", "btn btn-sm btn-outline-danger");
                b.AddAttribute(136, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAsync));
                b.AddAttribute(137, "disabled", _saving);
                b.AddAttribute(138, CssScope);
                b.AddMarkupContent(139, "\r\n                                Obriši bekap konfiguraciju\r\n                            ");
                b.CloseElement();
            }
            b.OpenElement(140, "button");
            b.AddAttribute(141, "type", "button");
            b.AddAttribute(142, "class", "btn-close bkp-close");
            b.AddAttribute(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            b.AddAttribute(144, CssScope);
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(145, "\r\n\r\n                ");

            // On submit, EditForm calls SaveAsync. The form body holds no validator component, so
            // the checks happen in SaveAsync through ValidateForm.
            b.OpenComponent<EditForm>(146);
            b.AddComponentParameter(147, "Model", _work);
            b.AddComponentParameter(148, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveAsync));
            // The EditContext argument is ignored; RenderEditFormBody reads and binds _work
            // directly.
            b.AddAttribute(149, "ChildContent", (RenderFragment<EditContext>)(context => RenderEditFormBody));
            b.CloseComponent();

            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(499, "\r\n    <div class=\"modal-backdrop fade show\" b-yveff1rda9></div>");
        }

        /// <summary>
        /// Builds the form fields bound to _work. Each input pairs a formatted value with a binder
        /// that writes the parsed value back into _work on change. SetUpdatesAttributeName names
        /// the attribute that handler keeps in step, so the renderer treats the element's changed
        /// value as current.
        /// </summary>
        private void RenderEditFormBody(RenderTreeBuilder b)
        {
            b.OpenElement(150, "div");
            b.AddAttribute(151, "class", "modal-body py-2");
            b.AddAttribute(152, "style", "font-size:.75rem;");
            b.AddAttribute(153, CssScope);

            // Errors from ValidateForm or from a failed save are listed above the fields, one item
            // each.
            if (_errors.Count > 0)
            {
                b.OpenElement(154, "div");
                b.AddAttribute(155, "class", "alert alert-danger py-1 px-2 mb-2");
                b.AddAttribute(156, CssScope);
                b.OpenElement(157, "ul");
                b.AddAttribute(158, "class", "m-0 ps-3");
                b.AddAttribute(159, "style", "font-size:.8rem;");
                b.AddAttribute(160, CssScope);
                foreach (var err in _errors)
                {
                    b.OpenElement(161, "li");
                    b.AddAttribute(162, CssScope);
                    b.AddContent(163, err);
                    b.CloseElement();
                }
                b.CloseElement();
                b.CloseElement();
            }

            // Omogućen
            b.OpenElement(164, "div");
            b.AddAttribute(165, "class", "mb-2");
            b.AddAttribute(166, CssScope);
            b.OpenElement(167, "div");
            b.AddAttribute(168, "class", "form-check form-switch");
            b.AddAttribute(169, CssScope);
            b.OpenElement(170, "input");
            b.AddAttribute(171, "class", "form-check-input");
            b.AddAttribute(172, "type", "checkbox");
            b.AddAttribute(173, "id", _cid_en);
            // BindConverter formats the bool for the checked attribute, and the binder below
            // parses the checkbox state back into _work.Enabled.
            b.AddAttribute(174, "checked", BindConverter.FormatValue(_work.Enabled));
            b.AddAttribute(175, "onchange", EventCallback.Factory.CreateBinder(this, __value => _work.Enabled = __value, _work.Enabled));
            b.SetUpdatesAttributeName("checked");
            b.AddAttribute(176, CssScope);
            b.CloseElement();
            b.AddMarkupContent(177, "\r\n                                ");
            b.OpenElement(178, "label");
            b.AddAttribute(179, "class", "form-check-label");
            b.AddAttribute(180, "for", _cid_en);
            b.AddAttribute(181, CssScope);
            b.AddMarkupContent(182, "Omogući bekap");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(183, "\r\n\r\n                        \r\n                        ");

            // Broj kopija
            b.OpenElement(184, "div");
            b.AddAttribute(185, "class", "mb-3");
            b.AddAttribute(186, CssScope);
            b.AddMarkupContent(187, "<label class=\"form-label mb-0\" b-yveff1rda9>Broj kopija bekapa hoteliera</label>\r\n                            ");
            b.OpenElement(188, "input");
            b.AddAttribute(189, "type", "number");
            b.AddAttribute(190, "min", "0");
            b.AddAttribute(191, "class", "form-control form-control-sm kopija-input");
            b.AddAttribute(192, "value", BindConverter.FormatValue(_work.BrojKopija, CultureInfo.InvariantCulture));
            // Number parsing uses the invariant culture, so the value is read the same way
            // whatever culture the server uses.
            b.AddAttribute(193, "onchange", EventCallback.Factory.CreateBinder(this, __value => _work.BrojKopija = __value, _work.BrojKopija, CultureInfo.InvariantCulture));
            b.SetUpdatesAttributeName("value");
            b.AddAttribute(194, CssScope);
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(195, "\r\n\r\n                        \r\n                        ");

            // Vremena
            b.OpenElement(196, "div");
            b.AddAttribute(197, "class", "mb-3");
            b.AddAttribute(198, CssScope);
            b.OpenElement(199, "div");
            b.AddAttribute(200, "class", "mb-1 d-flex align-items-center gap-2 flex-wrap");
            b.AddAttribute(201, CssScope);
            b.AddMarkupContent(202, "<label class=\"form-label mb-0\" b-yveff1rda9>Vremena bekapa (24h)</label>\r\n                                ");
            b.OpenElement(203, "button");
            b.AddAttribute(204, "type", "button");
            b.AddAttribute(205, "class", "btn btn-sm btn-outline-primary");
            // Opens the time modal in add mode with no reference, so saving appends a new entry.
            b.AddAttribute(206, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenTimeModal(true, null)));
            b.AddAttribute(207, CssScope);
            b.AddMarkupContent(208, "\r\n                                    Dodaj vreme\r\n                                ");
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(209, "\r\n                            ");
            b.OpenElement(210, "div");
            b.AddAttribute(211, "class", "d-flex flex-wrap gap-2 time-list");
            b.AddAttribute(212, CssScope);
            if (_work.Times != null && _work.Times.Count > 0)
            {
                // Loops over a sorted view, but the closures capture each item itself, so edit and
                // remove act on the right entry in _work.Times whatever order it is stored in.
                foreach (var t in _work.Times.OrderBy(x => x.Time))
                {
                    b.OpenElement(213, "span");
                    b.AddAttribute(214, "class", "badge bg-light text-dark border px-2 py-1 position-relative time-badge");
                    b.AddAttribute(215, CssScope);
                    b.AddContent(216, t.Time.ToString("HH:mm"));
                    b.AddMarkupContent(217, "\r\n                                            ");
                    b.OpenElement(218, "span");
                    b.AddAttribute(219, "class", "ms-1");
                    b.AddAttribute(220, CssScope);
                    b.OpenElement(221, "button");
                    b.AddAttribute(222, "type", "button");
                    b.AddAttribute(223, "class", "btn btn-sm p-0 text-primary");
                    b.AddAttribute(224, "style", "font-size:.75rem;");
                    b.AddAttribute(225, "title", "Izmeni");
                    b.AddAttribute(226, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenTimeModal(false, t)));
                    b.AddAttribute(227, CssScope);
                    b.AddMarkupContent(228, "\r\n                                                    ✎\r\n                                                ");
                    b.CloseElement();
                    b.AddMarkupContent(229, "\r\n                                                ");
                    b.OpenElement(230, "button");
                    b.AddAttribute(231, "type", "button");
                    b.AddAttribute(232, "class", "btn btn-sm p-0 text-danger");
                    b.AddAttribute(233, "style", "font-size:.95rem;font-weight:700;");
                    b.AddAttribute(234, "title", "Obriši");
                    b.AddAttribute(235, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveTime(t)));
                    b.AddAttribute(236, CssScope);
                    b.AddMarkupContent(237, "\r\n                                                    &times;\r\n                                                ");
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();
                }
            }
            else
            {
                b.AddMarkupContent(238, "<span class=\"text-muted\" style=\"font-size:.85rem;\" b-yveff1rda9>Nisu definisana vremena.</span>");
            }
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(239, "\r\n\r\n                        \r\n                        ");

            // ENU
            b.OpenElement(240, "div");
            b.AddAttribute(241, "class", "mb-3 border rounded p-2");
            b.AddAttribute(242, CssScope);
            b.OpenElement(243, "div");
            b.AddAttribute(244, "class", "form-check mb-2");
            b.AddAttribute(245, CssScope);
            b.OpenElement(246, "input");
            b.AddAttribute(247, "class", "form-check-input");
            b.AddAttribute(248, "type", "checkbox");
            // The enu_ and bo_ ids below also carry ConfigurationId, so each label targets this
            // card's checkbox.
            b.AddAttribute(249, "id", $"enu_{ConfigurationId}");
            b.AddAttribute(250, "checked", BindConverter.FormatValue(_work.DodajEnu));
            b.AddAttribute(251, "onchange", EventCallback.Factory.CreateBinder(this, __value => _work.DodajEnu = __value, _work.DodajEnu));
            b.SetUpdatesAttributeName("checked");
            b.AddAttribute(252, CssScope);
            b.CloseElement();
            b.AddMarkupContent(253, "\r\n                                ");
            b.OpenElement(254, "label");
            b.AddAttribute(255, "class", "form-check-label");
            b.AddAttribute(256, "for", $"enu_{ConfigurationId}");
            b.AddAttribute(257, CssScope);
            b.AddContent(258, "ENU bekap");
            b.CloseElement();
            b.CloseElement();
            // The path and copy-count fields exist only while the ENU switch is on. Switching it
            // off keeps the entered values in _work until Normalize clears them on save.
            if (_work.DodajEnu)
            {
                b.OpenElement(259, "div");
                b.AddAttribute(260, "class", "row g-2 align-items-end");
                b.AddAttribute(261, CssScope);
                b.OpenElement(262, "div");
                b.AddAttribute(263, "class", "col-md-8");
                b.AddAttribute(264, CssScope);
                b.AddMarkupContent(265, "<label class=\"form-label mb-1\" b-yveff1rda9>Enu baza</label>\r\n                                        ");
                b.OpenElement(266, "div");
                b.AddAttribute(267, "class", "input-group input-group-sm enu-path-group");
                b.AddAttribute(268, CssScope);
                b.OpenElement(269, "input");
                b.AddAttribute(270, "class", "form-control form-control-sm");
                // Read-only, so the file picker opened by the button next to it is the only way to
                // set EnuPutanja.
                b.AddAttribute(271, "value", _work.EnuPutanja);
                b.AddAttribute(272, "readonly");
                b.AddAttribute(273, CssScope);
                b.CloseElement();
                b.AddMarkupContent(274, "\r\n                                            ");
                b.OpenElement(275, "button");
                b.AddAttribute(276, "type", "button");
                b.AddAttribute(277, "class", "btn btn-outline-secondary");
                // Opens the picker for the ENU path; it starts in that file's folder when the path
                // is set.
                b.AddAttribute(278, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowFilePicker(FilePickTarget.Enu)));
                b.AddAttribute(279, CssScope);
                b.AddMarkupContent(280, "\r\n                                                ...\r\n                                            ");
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(281, "\r\n                                    ");
                b.OpenElement(282, "div");
                b.AddAttribute(283, "class", "col-md-4");
                b.AddAttribute(284, CssScope);
                b.AddMarkupContent(285, "<label class=\"form-label mb-1\" b-yveff1rda9>Broj kopija ENU</label>\r\n                                        ");
                b.OpenElement(286, "input");
                b.AddAttribute(287, "type", "number");
                b.AddAttribute(288, "min", "0");
                b.AddAttribute(289, "class", "form-control form-control-sm kopija-input");
                b.AddAttribute(290, "value", BindConverter.FormatValue(_work.BrojKopijaEnu, CultureInfo.InvariantCulture));
                b.AddAttribute(291, "onchange", EventCallback.Factory.CreateBinder(this, __value => _work.BrojKopijaEnu = __value, _work.BrojKopijaEnu, CultureInfo.InvariantCulture));
                b.SetUpdatesAttributeName("value");
                b.AddAttribute(292, CssScope);
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            b.AddMarkupContent(293, "\r\n\r\n                        \r\n                        ");

            // BackOffice
            b.OpenElement(294, "div");
            b.AddAttribute(295, "class", "mb-3 border rounded p-2");
            b.AddAttribute(296, CssScope);
            b.OpenElement(297, "div");
            b.AddAttribute(298, "class", "form-check mb-2");
            b.AddAttribute(299, CssScope);
            b.OpenElement(300, "input");
            b.AddAttribute(301, "class", "form-check-input");
            b.AddAttribute(302, "type", "checkbox");
            b.AddAttribute(303, "id", $"bo_{ConfigurationId}");
            b.AddAttribute(304, "checked", BindConverter.FormatValue(_work.DodajBo));
            b.AddAttribute(305, "onchange", EventCallback.Factory.CreateBinder(this, __value => _work.DodajBo = __value, _work.DodajBo));
            b.SetUpdatesAttributeName("checked");
            b.AddAttribute(306, CssScope);
            b.CloseElement();
            b.AddMarkupContent(307, "\r\n                                ");
            b.OpenElement(308, "label");
            b.AddAttribute(309, "class", "form-check-label");
            b.AddAttribute(310, "for", $"bo_{ConfigurationId}");
            b.AddAttribute(311, CssScope);
            b.AddContent(312, "BackOffice bekap");
            b.CloseElement();
            b.CloseElement();
            if (_work.DodajBo)
            {
                b.OpenElement(313, "div");
                b.AddAttribute(314, "class", "row g-2 align-items-end");
                b.AddAttribute(315, CssScope);
                b.OpenElement(316, "div");
                b.AddAttribute(317, "class", "col-md-8");
                b.AddAttribute(318, CssScope);
                b.AddMarkupContent(319, "<label class=\"form-label mb-1\" b-yveff1rda9>BackOffice baza</label>\r\n                                        ");
                b.OpenElement(320, "div");
                b.AddAttribute(321, "class", "input-group input-group-sm bo-path-group");
                b.AddAttribute(322, CssScope);
                b.OpenElement(323, "input");
                b.AddAttribute(324, "class", "form-control form-control-sm");
                b.AddAttribute(325, "placeholder", "C:\\\\path\\\\bo.fdb");
                b.AddAttribute(326, "readonly");
                // Read-only as well, so typing cannot fire this binder; BoPutanja is set through
                // the picker.
                b.AddAttribute(327, "value", BindConverter.FormatValue(_work.BoPutanja));
                b.AddAttribute(328, "onchange", EventCallback.Factory.CreateBinder(this, __value => _work.BoPutanja = __value, _work.BoPutanja));
                b.SetUpdatesAttributeName("value");
                b.AddAttribute(329, CssScope);
                b.CloseElement();
                b.AddMarkupContent(330, "\r\n                                            ");
                b.OpenElement(331, "button");
                b.AddAttribute(332, "type", "button");
                b.AddAttribute(333, "class", "btn btn-outline-secondary");
                b.AddAttribute(334, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowFilePicker(FilePickTarget.Bo)));
                b.AddAttribute(335, CssScope);
                b.AddMarkupContent(336, "\r\n                                                ...\r\n                                            ");
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(337, "\r\n                                    ");
                b.OpenElement(338, "div");
                b.AddAttribute(339, "class", "col-md-4");
                b.AddAttribute(340, CssScope);
                b.AddMarkupContent(341, "<label class=\"form-label mb-1\" b-yveff1rda9>Broj kopija BO</label>\r\n                                        ");
                b.OpenElement(342, "input");
                b.AddAttribute(343, "type", "number");
                b.AddAttribute(344, "min", "0");
                b.AddAttribute(345, "class", "form-control form-control-sm kopija-input");
                b.AddAttribute(346, "value", BindConverter.FormatValue(_work.BrojKopijaBo, CultureInfo.InvariantCulture));
                b.AddAttribute(347, "onchange", EventCallback.Factory.CreateBinder(this, __value => _work.BrojKopijaBo = __value, _work.BrojKopijaBo, CultureInfo.InvariantCulture));
                b.SetUpdatesAttributeName("value");
                b.AddAttribute(348, CssScope);
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            b.AddMarkupContent(349, "\r\n\r\n                        \r\n                        ");

            // FTP
            b.OpenElement(350, "div");
            b.AddAttribute(351, "class", "mb-3");
            b.AddAttribute(352, CssScope);
            b.OpenElement(353, "div");
            b.AddAttribute(354, "class", "form-check form-switch");
            b.AddAttribute(355, CssScope);
            b.OpenElement(356, "input");
            b.AddAttribute(357, "class", "form-check-input");
            b.AddAttribute(358, "type", "checkbox");
            b.AddAttribute(359, "id", _cid_ftp);
            b.AddAttribute(360, "checked", BindConverter.FormatValue(_work.KoristiFtp));
            b.AddAttribute(361, "onchange", EventCallback.Factory.CreateBinder(this, __value => _work.KoristiFtp = __value, _work.KoristiFtp));
            b.SetUpdatesAttributeName("checked");
            b.AddAttribute(362, CssScope);
            b.CloseElement();
            b.AddMarkupContent(363, "\r\n                                ");
            b.OpenElement(364, "label");
            b.AddAttribute(365, "class", "form-check-label");
            b.AddAttribute(366, "for", _cid_ftp);
            b.AddAttribute(367, CssScope);
            b.AddContent(368, "Koristi FTP");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            // The remote folder and server list appear only while FTP is switched on; their values
            // stay in _work until Normalize clears them when FTP is off at save time.
            if (_work.KoristiFtp)
            {
                b.OpenElement(369, "div");
                b.AddAttribute(370, "class", "mb-2");
                b.AddAttribute(371, CssScope);
                b.AddMarkupContent(372, "<label class=\"form-label mb-1\" b-yveff1rda9>Folder na FTP-u</label>\r\n                                ");
                b.OpenElement(373, "input");
                b.AddAttribute(374, "class", "form-control form-control-sm remote-folder-input w-100");
                b.AddAttribute(375, "style", "width:100%; max-width:100%;");
                b.AddAttribute(376, "placeholder", "/backups");
                b.AddAttribute(377, "value", BindConverter.FormatValue(_work.RemoteFolder));
                b.AddAttribute(378, "onchange", EventCallback.Factory.CreateBinder(this, __value => _work.RemoteFolder = __value, _work.RemoteFolder));
                b.SetUpdatesAttributeName("value");
                b.AddAttribute(379, CssScope);
                b.CloseElement();
                b.CloseElement();

                b.OpenElement(380, "div");
                b.AddAttribute(381, "class", "mb-2 border rounded p-2");
                b.AddAttribute(382, CssScope);
                b.AddMarkupContent(383, "<div class=\"fw-semibold mb-1\" b-yveff1rda9>FTP serveri</div>\r\n                                ");
                b.OpenElement(384, "div");
                b.AddAttribute(385, "class", "ftp-list-wrap");
                b.AddAttribute(386, CssScope);
                // Each server from the shared Globalne.FtpServers list gets a checkbox, checked
                // when _work.Ftps holds an entry with that server's id. ToggleFtp adds or removes
                // the entry.
                foreach (var ftp in Globalne.FtpServers)
                {
                    var selected = _work.Ftps?.Any(f => f.FtpId == ftp.Id) ?? false;
                    b.OpenElement(387, "div");
                    b.AddAttribute(388, "class", "form-check form-check-sm m-0");
                    b.AddAttribute(389, CssScope);
                    b.OpenElement(390, "input");
                    b.AddAttribute(391, "class", "form-check-input");
                    b.AddAttribute(392, "type", "checkbox");
                    b.AddAttribute(393, "id", $"ftp_sel_{ConfigurationId}_{ftp.Id}");
                    b.AddAttribute(394, "checked", selected);
                    // ChangeEventArgs.Value is passed through ToBool, which gives false for any
                    // value it cannot read as true.
                    b.AddAttribute(395, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ToggleFtp(ftp.Id, ToBool(e.Value))));
                    b.AddAttribute(396, CssScope);
                    b.CloseElement();
                    b.AddMarkupContent(397, "\r\n                                            ");
                    b.OpenElement(398, "label");
                    b.AddAttribute(399, "class", "form-check-label");
                    b.AddAttribute(400, "for", $"ftp_sel_{ConfigurationId}_{ftp.Id}");
                    b.AddAttribute(401, CssScope);
                    b.AddContent(402, ftp.Name);
                    b.CloseElement();
                    b.CloseElement();
                }
                b.CloseElement();
                b.CloseElement();
            }

            b.AddMarkupContent(403, "<div class=\"text-success\" style=\"font-size:.7rem;\" b-yveff1rda9>\r\n                            Napomena: svaka baza ima sopstveni maksimalni broj kopija koje se zadržavaju (Hotelier / ENU / BO).\r\n                        </div>");
            b.CloseElement();
            b.AddMarkupContent(404, "\r\n\r\n                    \r\n                    ");

            // Footer
            b.OpenElement(405, "div");
            b.AddAttribute(406, "class", "modal-footer py-2 d-flex justify-content-between");
            b.AddAttribute(407, CssScope);
            b.OpenElement(408, "div");
            b.AddAttribute(409, "class", "d-flex align-items-start flex-wrap gap-3");
            b.AddAttribute(410, CssScope);
            b.OpenElement(411, "div");
            b.AddAttribute(412, "class", "d-flex flex-column gap-2");
            b.AddAttribute(413, CssScope);
            b.OpenElement(414, "div");
            b.AddAttribute(415, "class", "d-flex align-items-center gap-2");
            b.AddAttribute(416, CssScope);
            b.OpenElement(417, "button");
            b.AddAttribute(418, "type", "button");
            b.AddAttribute(419, "class", "btn btn-sm btn-outline-success");
            b.AddAttribute(420, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ManualBackupAsync));
            // Follows the saved model, not the form copy. The button is disabled until the record
            // is saved and enabled, and while IsBusy.
            b.AddAttribute(421, "disabled", _model == null || _model.Id == 0 || !_model.Enabled || IsBusy);
            b.AddAttribute(422, CssScope);
            if (IsBusy)
            {
                b.AddMarkupContent(423, "<span class=\"spinner-border spinner-border-sm me-1\" role=\"status\" aria-hidden=\"true\" b-yveff1rda9></span>\r\n                                            ");
                b.AddMarkupContent(424, "<span b-yveff1rda9>Pokrenuto...</span>");
            }
            else
            {
                b.AddMarkupContent(425, "<span b-yveff1rda9>Odradi bekap</span>");
            }
            b.CloseElement();
            // Status badge for a saved record: Radim... while the scheduler reports a run,
            // Dostupno otherwise.
            if (_model != null && _model.Id != 0)
            {
                var running = IsRunningNow;
                b.OpenElement(426, "span");
                b.AddAttribute(427, "class", "badge " + (running ? "bg-primary" : "bg-success"));
                b.AddAttribute(428, CssScope);
                b.AddContent(429, running ? "Radim..." : "Dostupno");
                b.CloseElement();
            }
            b.CloseElement();

            // The structured progress block appears as soon as the shared store holds an entry for
            // ProgressKey, whether the run was started here or by the scheduler.
            var prg = CurrentProgress;
            if (prg != null)
            {
                b.OpenElement(430, "div");
                b.AddAttribute(431, "class", "small");
                b.AddAttribute(432, "style", "min-width:320px; max-width:520px;");
                b.AddAttribute(433, CssScope);
                b.OpenElement(434, "div");
                b.AddAttribute(435, "class", "progress");
                b.AddAttribute(436, "style", "height:6px;");
                b.AddAttribute(437, CssScope);
                b.OpenElement(438, "div");
                b.AddAttribute(439, "class", "progress-bar");
                b.AddAttribute(440, "role", "progressbar");
                // The bar's width is the run's percent taken as a CSS percentage; for example, 40
                // gives width:40%.
                b.AddAttribute(441, "style", "width:" + prg.Percent.ToString() + "%");
                b.AddAttribute(442, CssScope);
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(443, "\r\n                                        ");
                b.OpenElement(444, "div");
                b.AddAttribute(445, "class", "d-flex justify-content-between mt-1");
                b.AddAttribute(446, CssScope);
                b.OpenElement(447, "span");
                b.AddAttribute(448, "class", "text-muted");
                b.AddAttribute(449, CssScope);
                b.AddContent(450, !string.IsNullOrWhiteSpace(prg.Phase) ? prg.Phase : "Priprema");
                b.CloseElement();
                b.AddMarkupContent(451, "\r\n                                            ");
                b.OpenElement(452, "span");
                b.AddAttribute(453, "class", "text-muted");
                b.AddAttribute(454, CssScope);
                b.AddContent(455, $"{prg.Percent}%");
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(456, "\r\n                                        ");
                b.OpenElement(457, "ul");
                b.AddAttribute(458, "class", "list-unstyled mb-0 mt-1");
                b.AddAttribute(459, "style", "line-height:1.2;");
                b.AddAttribute(460, CssScope);
                foreach (var step in prg.Steps)
                {
                    // GetEffectiveState may override a step still marked Running, so work that has
                    // finished does not keep its spinner.
                    var state = GetEffectiveState(step, prg, IsRunningNow);
                    b.OpenElement(461, "li");
                    b.AddAttribute(462, "class", "d-flex align-items-center");
                    b.AddAttribute(463, CssScope);
                    switch (state)
                    {
                        case GlobalneProgress.StepState.Running:
                            b.AddMarkupContent(464, "<span class=\"spinner-border spinner-border-sm text-primary me-1\" role=\"status\" b-yveff1rda9></span>");
                            break;
                        case GlobalneProgress.StepState.Done:
                            b.AddMarkupContent(465, "<span class=\"text-success me-1\" b-yveff1rda9>✔</span>");
                            break;
                        case GlobalneProgress.StepState.Skipped:
                            b.AddMarkupContent(466, "<span class=\"text-secondary me-1\" b-yveff1rda9>⤼</span>");
                            break;
                        case GlobalneProgress.StepState.Error:
                            b.AddMarkupContent(467, "<span class=\"text-danger me-1\" b-yveff1rda9>✖</span>");
                            break;
                        default:
                            b.AddMarkupContent(468, "<span class=\"text-muted me-1\" b-yveff1rda9>•</span>");
                            break;
                    }
                    b.OpenElement(469, "span");
                    b.AddAttribute(470, CssScope);
                    b.AddContent(471, step.Label);
                    b.CloseElement();
                    if (state == GlobalneProgress.StepState.Running)
                    {
                        // Sub-step text comes from the step's Sub value. When that gives nothing,
                        // the phase text is searched for zip, then upload, then dump; for example,
                        // a phase of Zipping ENU gives zipovanje....
                        var subText = step.Sub switch
                        {
                            GlobalneProgress.StepSub.Dump => "dump...",
                            GlobalneProgress.StepSub.Zip => "zipovanje...",
                            GlobalneProgress.StepSub.Upload => "upload...",
                            _ => string.Empty
                        };
                        if (string.IsNullOrEmpty(subText))
                        {
                            var phase = prg?.Phase;
                            if (phase != null && !string.IsNullOrWhiteSpace(phase))
                            {
                                var ph = phase.ToLowerInvariant();
                                if (ph.Contains("zip")) subText = "zipovanje...";
                                else if (ph.Contains("upload")) subText = "upload...";
                                else if (ph.Contains("dump")) subText = "dump...";
                            }
                        }
                        if (!string.IsNullOrEmpty(subText))
                        {
                            b.OpenElement(472, "span");
                            b.AddAttribute(473, "class", "text-danger ms-2");
                            b.AddAttribute(474, CssScope);
                            b.AddContent(475, subText);
                            b.CloseElement();
                        }
                    }
                    b.CloseElement();
                }
                b.CloseElement();
                b.CloseElement();
            }

            // Shows the refusal or exception message from the last manual trigger;
            // ManualBackupAsync clears it at the next attempt.
            if (!string.IsNullOrEmpty(_manualBackupError))
            {
                b.OpenElement(476, "span");
                b.AddAttribute(477, "class", "text-danger small");
                b.AddAttribute(478, CssScope);
                b.AddMarkupContent(479, "Greška: ");
                b.AddContent(480, _manualBackupError);
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(481, "\r\n\r\n                        ");

            b.OpenElement(482, "div");
            b.AddAttribute(483, "class", "ms-auto");
            b.AddAttribute(484, CssScope);
            b.OpenElement(485, "button");
            // Submit button; it sends the EditForm, which ends in SaveAsync.
            b.AddAttribute(486, "type", "submit");
            b.AddAttribute(487, "class", "btn btn-sm btn-success me-2");
            b.AddAttribute(488, "disabled", _saving);
            b.AddAttribute(489, CssScope);
            b.AddContent(490, _saving ? "Snimam..." : "Sačuvaj");
            b.CloseElement();
            b.AddMarkupContent(491, "\r\n                            ");
            b.OpenElement(492, "button");
            b.AddAttribute(493, "type", "button");
            b.AddAttribute(494, "class", "btn btn-sm btn-secondary");
            // Cancel discards _work through CloseModal. _model was never touched, so nothing
            // edited is kept.
            b.AddAttribute(495, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseModal));
            b.AddAttribute(496, "disabled", _saving);
            b.AddAttribute(497, CssScope);
            b.AddMarkupContent(498, "\r\n                                Otkaži\r\n                            ");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }

        /// <summary>
        /// Small modal for adding or changing one backup time. Saving goes through SaveTimeModal,
        /// and closing or cancelling goes through CloseTimeModal.
        /// </summary>
        private void RenderTimeModal(RenderTreeBuilder b)
        {
            b.OpenElement(500, "div");
            b.AddAttribute(501, "class", "modal fade show");
            b.AddAttribute(502, "style", "display:block;background:rgba(0,0,0,.4);");
            b.AddAttribute(503, "tabindex", "-1");
            b.AddAttribute(504, CssScope);
            b.OpenElement(505, "div");
            b.AddAttribute(506, "class", "modal-dialog modal-sm modal-dialog-centered");
            b.AddAttribute(507, CssScope);
            b.OpenElement(508, "div");
            b.AddAttribute(509, "class", "modal-content");
            b.AddAttribute(510, "style", "font-size:.75rem;");
            b.AddAttribute(511, CssScope);

            b.OpenElement(512, "div");
            b.AddAttribute(513, "class", "modal-header py-2");
            b.AddAttribute(514, CssScope);
            b.OpenElement(515, "h6");
            b.AddAttribute(516, "class", "modal-title mb-0");
            b.AddAttribute(517, CssScope);
            b.AddContent(518, _timeEditAddMode ? "Dodaj vreme" : "Izmeni vreme");
            b.CloseElement();
            b.AddMarkupContent(519, "\r\n                    ");
            b.OpenElement(520, "button");
            b.AddAttribute(521, "type", "button");
            b.AddAttribute(522, "class", "btn-close");
            b.AddAttribute(523, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseTimeModal));
            b.AddAttribute(524, CssScope);
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(525, "\r\n                ");

            b.OpenElement(526, "div");
            b.AddAttribute(527, "class", "modal-body py-3");
            b.AddAttribute(528, CssScope);
            b.AddMarkupContent(529, "<label class=\"form-label mb-1\" b-yveff1rda9>Vreme (HH:mm)</label>\r\n                    ");
            b.OpenElement(530, "input");
            b.AddAttribute(531, "type", "time");
            b.AddAttribute(532, "class", "form-control form-control-sm");
            b.AddAttribute(533, "style", "max-width:200px;");
            // The time input is bound with the HH:mm:ss format and the invariant culture; the
            // browser's value is parsed into the nullable TimeOnly.
            b.AddAttribute(534, "value", BindConverter.FormatValue(_timeModalTimeValue, "HH:mm:ss", CultureInfo.InvariantCulture));
            b.AddAttribute(535, "onchange", EventCallback.Factory.CreateBinder(this, __value => _timeModalTimeValue = __value, _timeModalTimeValue, "HH:mm:ss", CultureInfo.InvariantCulture));
            b.SetUpdatesAttributeName("value");
            b.AddAttribute(536, CssScope);
            b.CloseElement();
            if (_timeModalError != null)
            {
                b.OpenElement(537, "div");
                b.AddAttribute(538, "class", "text-danger mt-2");
                b.AddAttribute(539, "style", "font-size:.8rem;");
                b.AddAttribute(540, CssScope);
                b.AddContent(541, _timeModalError);
                b.CloseElement();
            }
            b.CloseElement();
            b.AddMarkupContent(542, "\r\n                ");

            b.OpenElement(543, "div");
            b.AddAttribute(544, "class", "modal-footer py-2");
            b.AddAttribute(545, CssScope);
            b.OpenElement(546, "button");
            b.AddAttribute(547, "class", "btn btn-sm btn-success");
            b.AddAttribute(548, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveTimeModal));
            // Save is disabled until a time has been entered; SaveTimeModal also checks for a
            // missing time.
            b.AddAttribute(549, "disabled", !_timeModalTimeValue.HasValue);
            b.AddAttribute(550, CssScope);
            b.AddMarkupContent(551, "\r\n                        Sačuvaj\r\n                    ");
            b.CloseElement();
            b.AddMarkupContent(552, "\r\n                    ");
            b.OpenElement(553, "button");
            b.AddAttribute(554, "class", "btn btn-sm btn-secondary");
            b.AddAttribute(555, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseTimeModal));
            b.AddAttribute(556, CssScope);
            b.AddMarkupContent(557, "Otkaži");
            b.CloseElement();
            b.CloseElement();

            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(558, "\r\n    <div class=\"modal-backdrop fade show\" b-yveff1rda9></div>");
        }

        /// <summary>
        /// Full-screen overlay stacked with z-index 1080. In drive mode it shows one button per
        /// listed drive. In folder mode it shows the current path, up and drives buttons, the
        /// filtered listing, and confirm and cancel. A file can be chosen only after entering a
        /// drive, because drive mode has no confirm button.
        /// </summary>
        private void RenderFilePicker(RenderTreeBuilder b)
        {
            b.OpenElement(559, "div");
            b.AddAttribute(560, "class", "bkp-filepicker-overlay");
            b.AddAttribute(561, "style", "position:fixed; inset:0; background:rgba(0,0,0,.5); z-index:1080;");
            b.AddAttribute(562, CssScope);
            b.OpenElement(563, "div");
            b.AddAttribute(564, "class", "bkp-filepicker-window");
            b.AddAttribute(565, "style", "background:#fff; width:720px; max-width:95vw; margin:10vh auto; border-radius:6px; padding:10px; box-shadow:0 10px 30px rgba(0,0,0,.35);");
            b.AddAttribute(566, CssScope);

            b.OpenElement(567, "div");
            b.AddAttribute(568, "class", "d-flex justify-content-between align-items-center mb-2");
            b.AddAttribute(569, CssScope);
            b.OpenElement(570, "strong");
            b.AddAttribute(571, "style", "font-size:.95rem;");
            b.AddAttribute(572, CssScope);
            b.AddContent(573, "Izbor fajla (");
            // Shows the target's enum name, for example Izbor fajla (Zip).
            b.AddContent(574, _filePickerTarget);
            b.AddContent(575, ")");
            b.CloseElement();
            b.AddMarkupContent(576, "\r\n                ");
            b.OpenElement(577, "button");
            b.AddAttribute(578, "class", "btn btn-sm btn-outline-secondary py-0 px-1");
            b.AddAttribute(579, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideFilePicker));
            b.AddAttribute(580, CssScope);
            b.AddContent(581, "X");
            b.CloseElement();
            b.CloseElement();

            if (_driveMode)
            {
                b.AddMarkupContent(582, "<div class=\"mb-2 text-muted\" style=\"font-size:.9rem;\" b-yveff1rda9>Izaberite disk:</div>\r\n                ");
                b.OpenElement(583, "div");
                b.AddAttribute(584, "class", "d-flex flex-wrap gap-2");
                b.AddAttribute(585, CssScope);
                if (_drives.Count == 0)
                {
                    b.AddMarkupContent(586, "<div class=\"text-muted\" style=\"font-size:.9rem;\" b-yveff1rda9>Nema dostupnih diskova.</div>");
                }
                else
                {
                    foreach (var d in _drives)
                    {
                        b.OpenElement(587, "button");
                        b.AddAttribute(588, "class", "btn btn-sm btn-outline-primary");
                        // Each drive button opens that drive's root in folder mode.
                        b.AddAttribute(589, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDrive(d.Root)));
                        b.AddAttribute(590, CssScope);
                        b.AddContent(591, d.Label);
                        b.AddContent(592, " (");
                        b.AddContent(593, d.Root);
                        b.AddContent(594, ")");
                        b.CloseElement();
                    }
                }
                b.CloseElement();
            }
            else
            {
                b.OpenElement(595, "div");
                b.AddAttribute(596, "class", "d-flex align-items-center justify-content-between mb-2");
                b.AddAttribute(597, "style", "font-size:.9rem;");
                b.AddAttribute(598, CssScope);
                b.OpenElement(599, "div");
                b.AddAttribute(600, CssScope);
                b.AddMarkupContent(601, "<span class=\"text-muted\" b-yveff1rda9>Putanja:</span>\r\n                        ");
                b.OpenElement(602, "code");
                b.AddAttribute(603, CssScope);
                b.AddContent(604, _currentBrowsePath);
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(605, "\r\n                    ");
                b.OpenElement(606, "div");
                b.AddAttribute(607, "class", "d-flex gap-2");
                b.AddAttribute(608, CssScope);
                b.OpenElement(609, "button");
                b.AddAttribute(610, "class", "btn btn-sm btn-outline-secondary d-flex align-items-center gap-1");
                b.AddAttribute(611, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoUp));
                // Up is disabled at a drive root; the Diskovi button is the way back to the drive
                // list from there.
                b.AddAttribute(612, "disabled", !_canGoUp);
                b.AddAttribute(613, CssScope);
                b.AddMarkupContent(614, "<i class=\"bi bi-arrow-up-square-fill\" b-yveff1rda9></i>\r\n                            ");
                b.AddMarkupContent(615, "<span b-yveff1rda9>Gore</span>");
                b.CloseElement();
                b.AddMarkupContent(616, "\r\n                        ");
                b.OpenElement(617, "button");
                b.AddAttribute(618, "class", "btn btn-sm btn-outline-secondary");
                b.AddAttribute(619, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ReturnToDrives));
                b.AddAttribute(620, CssScope);
                b.AddContent(621, "Diskovi");
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();

                b.OpenElement(622, "div");
                b.AddAttribute(623, "style", "max-height:50vh; overflow:auto; border:1px solid #e5e5e5; border-radius:4px;");
                b.AddAttribute(624, CssScope);
                b.OpenElement(625, "table");
                b.AddAttribute(626, "class", "table table-sm mb-0");
                b.AddAttribute(627, "style", "font-size:.95rem;");
                b.AddAttribute(628, CssScope);
                b.OpenElement(629, "tbody");
                b.AddAttribute(630, CssScope);
                foreach (var it in _fsItems)
                {
                    if (it.IsDirectory)
                    {
                        b.OpenElement(631, "tr");
                        b.AddAttribute(632, CssScope);
                        b.AddMarkupContent(633, "<td style=\"width:28px;\" b-yveff1rda9>📁</td>\r\n                                        ");
                        b.OpenElement(634, "td");
                        b.AddAttribute(635, CssScope);
                        b.OpenElement(636, "button");
                        b.AddAttribute(637, "class", "btn btn-link p-0");
                        b.AddAttribute(638, "style", "font-size:.9rem;");
                        // Clicking a folder name opens it and reloads the listing for that path.
                        b.AddAttribute(639, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDir(it.FullPath)));
                        b.AddAttribute(640, CssScope);
                        b.AddContent(641, it.Name);
                        b.CloseElement();
                        b.CloseElement();
                        b.AddMarkupContent(642, "\r\n                                        ");
                        b.AddMarkupContent(643, "<td class=\"text-end text-muted\" style=\"width:100px;\" b-yveff1rda9>-</td>\r\n                                        ");
                        b.AddMarkupContent(644, "<td style=\"width:1%\" b-yveff1rda9><span class=\"text-muted\" b-yveff1rda9>folder</span></td>");
                        b.CloseElement();
                    }
                    else
                    {
                        // The highlighted row is matched against the pending path without regard
                        // to case.
                        var isSelected = string.Equals(_pendingSelectedFile, it.FullPath, StringComparison.OrdinalIgnoreCase);
                        b.OpenElement(645, "tr");
                        b.AddAttribute(646, "class", isSelected ? "table-primary" : string.Empty);
                        // A click anywhere on a file row only marks the file; the Izaberi button
                        // confirms it.
                        b.AddAttribute(647, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectFile(it.FullPath)));
                        b.AddAttribute(648, "style", "cursor:pointer;");
                        b.AddAttribute(649, CssScope);
                        b.AddMarkupContent(650, "<td style=\"width:28px;\" b-yveff1rda9>📄</td>\r\n                                        ");
                        b.OpenElement(651, "td");
                        b.AddAttribute(652, CssScope);
                        b.AddContent(653, it.Name);
                        b.CloseElement();
                        b.AddMarkupContent(654, "\r\n                                        ");
                        b.OpenElement(655, "td");
                        b.AddAttribute(656, "class", "text-end");
                        b.AddAttribute(657, "style", "width:100px;");
                        b.AddAttribute(658, CssScope);
                        b.AddContent(659, FormatSize(it.SizeBytes));
                        b.CloseElement();
                        b.AddMarkupContent(660, "\r\n                                        ");
                        b.AddMarkupContent(661, "<td style=\"width:1%\" b-yveff1rda9><span class=\"text-muted\" b-yveff1rda9>fajl</span></td>");
                        b.CloseElement();
                    }
                }
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();

                b.OpenElement(662, "div");
                b.AddAttribute(663, "class", "d-flex justify-content-end gap-2 mt-2");
                b.AddAttribute(664, CssScope);
                b.OpenElement(665, "button");
                b.AddAttribute(666, "class", "btn btn-sm btn-success");
                b.AddAttribute(667, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmFileSelection));
                b.AddAttribute(668, "disabled", string.IsNullOrWhiteSpace(_pendingSelectedFile));
                b.AddAttribute(669, CssScope);
                b.AddContent(670, "Izaberi");
                b.CloseElement();
                b.AddMarkupContent(671, "\r\n                    ");
                b.OpenElement(672, "button");
                b.AddAttribute(673, "class", "btn btn-sm btn-secondary");
                b.AddAttribute(674, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HideFilePicker));
                b.AddAttribute(675, CssScope);
                b.AddMarkupContent(676, "Otkaži");
                b.CloseElement();
                b.CloseElement();
            }

            b.CloseElement();
            b.CloseElement();
        }

        /// <summary>
        /// Modal listing the backup history rows with date, duration, database, status badge, size
        /// and zip name. The refresh button reloads through LoadHistoryAsync, and a spinner
        /// replaces the table while loading.
        /// </summary>
        private void RenderHistoryModal(RenderTreeBuilder b)
        {
            b.OpenElement(677, "div");
            b.AddAttribute(678, "class", "modal fade show");
            b.AddAttribute(679, "style", "display:block;background:rgba(0,0,0,.35);");
            b.AddAttribute(680, "tabindex", "-1");
            b.AddAttribute(681, CssScope);
            b.OpenElement(682, "div");
            b.AddAttribute(683, "class", "modal-dialog modal-xl modal-dialog-scrollable");
            b.AddAttribute(684, CssScope);
            b.OpenElement(685, "div");
            b.AddAttribute(686, "class", "modal-content");
            b.AddAttribute(687, "style", "font-size:.8rem;");
            b.AddAttribute(688, CssScope);

            b.OpenElement(689, "div");
            b.AddAttribute(690, "class", "modal-header py-2");
            b.AddAttribute(691, CssScope);
            b.OpenElement(692, "h6");
            b.AddAttribute(693, "class", "modal-title mb-0 flex-grow-1");
            b.AddAttribute(694, CssScope);
            b.AddContent(695, "Backup log ");
            if (!string.IsNullOrWhiteSpace(Label))
            {
                b.AddContent(696, " - ");
                b.AddContent(697, Label);
            }
            b.CloseElement();
            b.AddMarkupContent(698, "\r\n                ");
            b.OpenElement(699, "div");
            b.AddAttribute(700, "class", "d-flex align-items-center gap-2 ms-auto");
            b.AddAttribute(701, CssScope);
            b.OpenElement(702, "button");
            b.AddAttribute(703, "type", "button");
            b.AddAttribute(704, "class", "btn btn-sm btn-outline-secondary");
            b.AddAttribute(705, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadHistoryAsync));
            b.AddAttribute(706, "disabled", _historyLoading);
            b.AddAttribute(707, CssScope);
            if (_historyLoading)
            {
                b.AddMarkupContent(708, "<span class=\"spinner-border spinner-border-sm me-1\" role=\"status\" aria-hidden=\"true\" b-yveff1rda9></span>\r\n                            ");
                b.AddMarkupContent(709, "<span b-yveff1rda9>Osvežavam...</span>");
            }
            else
            {
                b.AddMarkupContent(710, "<span b-yveff1rda9>Osveži</span>");
            }
            b.CloseElement();
            b.AddMarkupContent(711, "\r\n                    ");
            b.OpenElement(712, "button");
            b.AddAttribute(713, "type", "button");
            b.AddAttribute(714, "class", "btn-close");
            b.AddAttribute(715, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseHistoryModal));
            b.AddAttribute(716, CssScope);
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(717, "\r\n            ");

            b.OpenElement(718, "div");
            b.AddAttribute(719, "class", "modal-body p-2");
            b.AddAttribute(720, CssScope);
            if (_historyLoading)
            {
                b.AddMarkupContent(721, "<div class=\"text-center text-muted my-3\" b-yveff1rda9><div class=\"spinner-border spinner-border-sm me-2\" role=\"status\" b-yveff1rda9></div>\r\n                        Učitavam istoriju bekapa...\r\n                    </div>");
            }
            else if (_history.Count == 0)
            {
                b.AddMarkupContent(722, "<div class=\"text-muted\" b-yveff1rda9>Nema zapisa u istoriji.</div>");
            }
            else
            {
                b.OpenElement(723, "div");
                b.AddAttribute(724, "style", "max-height:60vh; overflow:auto; border:1px solid #eee; border-radius:4px;");
                b.AddAttribute(725, CssScope);
                b.OpenElement(726, "table");
                b.AddAttribute(727, "class", "table table-sm table-hover align-middle mb-0");
                b.AddAttribute(728, CssScope);
                b.AddMarkupContent(729, "<thead class=\"table-light\" style=\"position: sticky; top: 0; z-index: 1;\" b-yveff1rda9><tr b-yveff1rda9><th style=\"width: 170px;\" b-yveff1rda9>Datum</th>\r\n                                    <th b-yveff1rda9>Baza</th>\r\n                                    <th style=\"width: 140px;\" b-yveff1rda9>Status</th>\r\n                                    <th style=\"width: 120px;\" b-yveff1rda9>Veličina</th>\r\n                                    <th b-yveff1rda9>Zip fajl</th></tr></thead>\r\n                            ");
                b.OpenElement(730, "tbody");
                b.AddAttribute(731, CssScope);
                foreach (var h in _history)
                {
                    // Uses the finished time when it is set and the start time otherwise,
                    // converted to local time. A FinishedUtc equal to default marks a run that has
                    // not finished.
                    var local = (h.FinishedUtc != default ? h.FinishedUtc : h.StartedUtc).ToLocalTime();
                    b.OpenElement(732, "tr");
                    b.AddAttribute(733, CssScope);

                    b.OpenElement(734, "td");
                    b.AddAttribute(735, CssScope);
                    b.OpenElement(736, "div");
                    b.AddAttribute(737, CssScope);
                    b.AddContent(738, local.ToString("dd.MM.yyyy. HH:mm:ss", CultureInfo.GetCultureInfo("sr-Latn-RS")));
                    b.CloseElement();
                    b.AddMarkupContent(739, "\r\n                                            ");
                    b.OpenElement(740, "div");
                    b.AddAttribute(741, "class", "text-muted small");
                    b.AddAttribute(742, CssScope);
                    b.AddContent(743, "Trajanje: ");
                    // FormatDuration gives a dash when either time is missing or the end is not
                    // after the start.
                    b.AddContent(744, FormatDuration(h.StartedUtc, h.FinishedUtc));
                    b.CloseElement();
                    b.CloseElement();
                    b.AddMarkupContent(745, "\r\n                                        ");

                    b.OpenElement(746, "td");
                    b.AddAttribute(747, CssScope);
                    b.AddContent(748, h.DatabaseName);
                    b.CloseElement();
                    b.AddMarkupContent(749, "\r\n                                        ");

                    b.OpenElement(750, "td");
                    b.AddAttribute(751, CssScope);
                    b.OpenElement(752, "span");
                    // The badge colour comes from GetStatusClass, and the raw status text is shown
                    // inside it.
                    b.AddAttribute(753, "class", "badge " + GetStatusClass(h.Status));
                    b.AddAttribute(754, CssScope);
                    b.AddContent(755, h.Status);
                    b.CloseElement();
                    if (!string.IsNullOrWhiteSpace(h.Error))
                    {
                        b.OpenElement(756, "div");
                        b.AddAttribute(757, "class", "text-danger small mt-1");
                        b.AddAttribute(758, "title", h.Error);
                        // Long error text is cut with an ellipsis on one line, and the full text
                        // is kept in the title tooltip.
                        b.AddAttribute(759, "style", "max-width:320px; overflow:hidden; text-overflow:ellipsis; white-space:nowrap;");
                        b.AddAttribute(760, CssScope);
                        b.AddContent(761, h.Error);
                        b.CloseElement();
                    }
                    b.CloseElement();
                    b.AddMarkupContent(762, "\r\n                                        ");

                    b.OpenElement(763, "td");
                    b.AddAttribute(764, CssScope);
                    b.AddContent(765, FormatSize(h.SizeBytes));
                    b.CloseElement();
                    b.AddMarkupContent(766, "\r\n                                        ");

                    b.OpenElement(767, "td");
                    // The full zip path goes into the tooltip, and only its file name is shown.
                    b.AddAttribute(768, "title", h.LocalZipPath);
                    b.AddAttribute(769, CssScope);
                    b.AddContent(770, GetFileName(h.LocalZipPath));
                    b.CloseElement();

                    b.CloseElement();
                }
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(771, "\r\n                    ");
                b.OpenElement(772, "div");
                b.AddAttribute(773, "class", "text-muted small mt-2");
                b.AddAttribute(774, CssScope);
                b.AddContent(775, "Prikazano: ");
                b.AddContent(776, _history.Count);
                b.AddContent(777, " najnovijih zapisa.");
                b.CloseElement();
            }
            b.CloseElement();
            b.AddMarkupContent(778, "\r\n            ");

            b.OpenElement(779, "div");
            b.AddAttribute(780, "class", "modal-footer py-2");
            b.AddAttribute(781, CssScope);
            b.OpenElement(782, "button");
            b.AddAttribute(783, "type", "button");
            b.AddAttribute(784, "class", "btn btn-sm btn-secondary");
            b.AddAttribute(785, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseHistoryModal));
            b.AddAttribute(786, CssScope);
            b.AddContent(787, "Zatvori");
            b.CloseElement();
            b.CloseElement();

            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(788, "\r\n<div class=\"modal-backdrop fade show\" b-yveff1rda9></div>");
        }

        /// <summary>
        /// Simple message modal with a title, text and an optional clickable path, filled by
        /// ShowRestoreModal.
        /// </summary>
        private void RenderRestoreMessageModal(RenderTreeBuilder b)
        {
            b.OpenElement(789, "div");
            b.AddAttribute(790, "class", "modal fade show");
            b.AddAttribute(791, "style", "display:block;background:rgba(0,0,0,.35);");
            b.AddAttribute(792, "tabindex", "-1");
            b.AddAttribute(793, CssScope);
            b.OpenElement(794, "div");
            b.AddAttribute(795, "class", "modal-dialog modal-md");
            b.AddAttribute(796, CssScope);
            b.OpenElement(797, "div");
            b.AddAttribute(798, "class", "modal-content");
            b.AddAttribute(799, "style", "font-size:.9rem;");
            b.AddAttribute(800, CssScope);

            b.OpenElement(801, "div");
            b.AddAttribute(802, "class", "modal-header py-2");
            b.AddAttribute(803, CssScope);
            b.OpenElement(804, "h6");
            b.AddAttribute(805, "class", "modal-title mb-0");
            b.AddAttribute(806, CssScope);
            b.AddContent(807, _restoreMsgTitle ?? "Poruka");
            b.CloseElement();
            b.AddMarkupContent(808, "\r\n                    ");
            b.OpenElement(809, "button");
            b.AddAttribute(810, "type", "button");
            b.AddAttribute(811, "class", "btn-close");
            b.AddAttribute(812, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseRestoreModal));
            b.AddAttribute(813, CssScope);
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(814, "\r\n                ");

            b.OpenElement(815, "div");
            b.AddAttribute(816, "class", "modal-body");
            b.AddAttribute(817, CssScope);
            if (!string.IsNullOrWhiteSpace(_restoreMsgText))
            {
                b.OpenElement(818, "div");
                b.AddAttribute(819, CssScope);
                b.AddContent(820, _restoreMsgText);
                b.CloseElement();
            }
            if (!string.IsNullOrWhiteSpace(_restoreMsgPath))
            {
                b.OpenElement(821, "div");
                b.AddAttribute(822, "class", "mt-2");
                b.AddAttribute(823, CssScope);
                b.AddMarkupContent(824, "<div class=\"text-muted mb-1\" b-yveff1rda9>Restored fajl:</div>\r\n                            ");
                b.OpenElement(825, "a");
                b.AddAttribute(826, "href", "javascript:void(0)");
                // The link opens the path through OpenOnClientAsync, which tries the page script
                // first and falls back to the server-side explorer.
                b.AddAttribute(827, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenOnClientAsync(_restoreMsgPath)));
                b.AddAttribute(828, CssScope);
                b.AddContent(829, _restoreMsgPath);
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            b.AddMarkupContent(830, "\r\n                ");

            b.OpenElement(831, "div");
            b.AddAttribute(832, "class", "modal-footer py-2");
            b.AddAttribute(833, CssScope);
            b.OpenElement(834, "button");
            b.AddAttribute(835, "type", "button");
            b.AddAttribute(836, "class", "btn btn-sm btn-secondary");
            b.AddAttribute(837, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseRestoreModal));
            b.AddAttribute(838, CssScope);
            b.AddContent(839, "Zatvori");
            b.CloseElement();
            b.CloseElement();

            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(840, "\r\n    <div class=\"modal-backdrop fade show\" b-yveff1rda9></div>");
        }

        /// <summary>
        /// Verbose restore modal with phase, percent bar, a scrolling log, and a success or error
        /// alert once the restore has ended. It cannot be closed while a restore runs.
        /// </summary>
        private void RenderRestoreVerboseModal(RenderTreeBuilder b)
        {
            b.OpenElement(841, "div");
            b.AddAttribute(842, "class", "modal fade show");
            b.AddAttribute(843, "style", "display:block;background:rgba(0,0,0,.35);");
            b.AddAttribute(844, "tabindex", "-1");
            b.AddAttribute(845, CssScope);
            b.OpenElement(846, "div");
            b.AddAttribute(847, "class", "modal-dialog modal-lg");
            b.AddAttribute(848, CssScope);
            b.OpenElement(849, "div");
            b.AddAttribute(850, "class", "modal-content");
            b.AddAttribute(851, "style", "font-size:.9rem;");
            b.AddAttribute(852, CssScope);

            b.OpenElement(853, "div");
            b.AddAttribute(854, "class", "modal-header py-2");
            b.AddAttribute(855, CssScope);
            b.AddMarkupContent(856, "<h6 class=\"modal-title mb-0\" b-yveff1rda9>Restore</h6>\r\n                    ");
            b.OpenElement(857, "button");
            b.AddAttribute(858, "type", "button");
            b.AddAttribute(859, "class", "btn btn-close");
            b.AddAttribute(860, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseRestoreVerbose));
            // Close stays disabled while _restoreRunning, so the log and the result stay visible
            // until the run ends.
            b.AddAttribute(861, "disabled", _restoreRunning);
            b.AddAttribute(862, CssScope);
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(863, "\r\n                ");

            b.OpenElement(864, "div");
            b.AddAttribute(865, "class", "modal-body");
            b.AddAttribute(866, CssScope);
            b.OpenElement(867, "div");
            b.AddAttribute(868, "class", "d-flex align-items-center justify-content-between mb-2");
            b.AddAttribute(869, CssScope);
            b.OpenElement(870, "div");
            b.AddAttribute(871, "class", "text-muted");
            b.AddAttribute(872, CssScope);
            b.AddContent(873, _restorePhase ?? "Priprema");
            b.CloseElement();
            b.AddMarkupContent(874, "\r\n                        ");
            b.OpenElement(875, "div");
            b.AddAttribute(876, "class", "text-muted");
            b.AddAttribute(877, CssScope);
            b.AddContent(878, _restorePercent);
            b.AddContent(879, "%");
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(880, "\r\n                    ");
            b.OpenElement(881, "div");
            b.AddAttribute(882, "class", "progress mb-2");
            b.AddAttribute(883, "style", "height:6px;");
            b.AddAttribute(884, CssScope);
            b.OpenElement(885, "div");
            b.AddAttribute(886, "class", "progress-bar");
            b.AddAttribute(887, "role", "progressbar");
            b.AddAttribute(888, "style", "width:" + _restorePercent.ToString() + "%");
            b.AddAttribute(889, CssScope);
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(890, "\r\n\r\n                    ");

            b.OpenElement(891, "div");
            b.AddAttribute(892, "style", "max-height:50vh; overflow:auto; border:1px solid #eee; border-radius:4px; padding:.5rem; background:#fafafa; font-family:ui-monospace,Consolas,monospace; font-size:.8rem;");
            b.AddAttribute(893, CssScope);
            // Captures the log container so ScrollRestoreLogToBottomAsync can pass it to the page
            // script.
            b.AddElementReferenceCapture(894, __value => _restoreLogEl = __value);
            // Takes a snapshot of the queue, because gbak output threads may append while this
            // render reads it.
            var lines = _restoreLog.ToArray();
            if (lines.Length == 0)
            {
                b.AddMarkupContent(895, "<div class=\"text-muted\" b-yveff1rda9>Nema poruka...</div>");
            }
            else
            {
                foreach (var line in lines)
                {
                    b.OpenElement(896, "div");
                    b.AddAttribute(897, CssScope);
                    b.AddContent(898, line);
                    b.CloseElement();
                }
            }
            b.CloseElement();

            // The success alert and the error alert appear only after the run, when their fields
            // are set.
            if (!_restoreRunning && !string.IsNullOrWhiteSpace(_restoreResultPath))
            {
                b.OpenElement(899, "div");
                b.AddAttribute(900, "class", "alert alert-success mt-3 mb-0 py-2");
                b.AddAttribute(901, CssScope);
                b.AddMarkupContent(902, "<div class=\"fw-semibold mb-1\" b-yveff1rda9>Restore uspešno završen</div>\r\n                            ");
                b.OpenElement(903, "div");
                b.AddAttribute(904, CssScope);
                b.AddMarkupContent(905, "\r\n                                Putanja:&nbsp;\r\n                                ");
                b.OpenElement(906, "a");
                b.AddAttribute(907, "href", "javascript:void(0)");
                b.AddAttribute(908, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenOnClientAsync(_restoreResultPath)));
                b.AddAttribute(909, CssScope);
                b.AddContent(910, _restoreResultPath);
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
            }
            if (!_restoreRunning && !string.IsNullOrWhiteSpace(_restoreError))
            {
                b.OpenElement(911, "div");
                b.AddAttribute(912, "class", "alert alert-danger mt-3 mb-0 py-2");
                b.AddAttribute(913, CssScope);
                b.AddMarkupContent(914, "<div class=\"fw-semibold mb-1\" b-yveff1rda9>Greška</div>\r\n                            ");
                b.OpenElement(915, "div");
                b.AddAttribute(916, CssScope);
                b.AddContent(917, _restoreError);
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            b.AddMarkupContent(918, "\r\n                ");

            b.OpenElement(919, "div");
            b.AddAttribute(920, "class", "modal-footer py-2");
            b.AddAttribute(921, CssScope);
            b.OpenElement(922, "button");
            b.AddAttribute(923, "type", "button");
            b.AddAttribute(924, "class", "btn btn-sm btn-secondary");
            b.AddAttribute(925, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseRestoreVerbose));
            b.AddAttribute(926, "disabled", _restoreRunning);
            b.AddAttribute(927, CssScope);
            b.AddContent(928, "Zatvori");
            b.CloseElement();
            b.CloseElement();

            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(929, "\r\n    <div class=\"modal-backdrop fade show\" b-yveff1rda9></div>");
        }

        /// <summary>
        /// Gives a dash for a null or blank path, and otherwise the last path segment.
        /// </summary>
        private static string GetFileName(string path) => string.IsNullOrWhiteSpace(path) ? "-" : Path.GetFileName(path);
        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the unit is TB, then shows at most two
        /// decimals. For example, 1536 gives 1.5 KB, and 5 * 1024^5 gives 5120 TB. Null, zero and
        /// negative sizes give a dash.
        /// </summary>
        private static string FormatSize(long? bytes)
        {
            if (bytes is null or <= 0) return "-";
            double s = bytes.Value;
            string[] u = { "B", "KB", "MB", "GB", "TB" };
            int i = 0;
            while (s >= 1024 && i < u.Length - 1) { s /= 1024; i++; }
            return $"{s:0.##} {u[i]}";
        }



        /// <summary>
        /// Subscribes to two static events. Because they are static, the subscriptions keep this
        /// instance reachable until Dispose removes them.
        /// </summary>
        protected override void OnInitialized()
        {
            Globalne.OnPorukeChanged += OnPorukeChanged;
            GlobalneProgress.OnProgressChanged += OnProgressChanged;
            base.OnInitialized();
        }
        /// <summary>
        /// Removes this backup's entry from the shared progress store, so a new manual run does not
        /// start with the previous run's steps and percent.
        /// </summary>
        private void ClearStructuredProgress()
        {
            if (!string.IsNullOrWhiteSpace(ProgressKey))
                GlobalneProgress.ClearProgressFor(ProgressKey);
        }

        /// <summary>
        /// Event handler, hence async void. InvokeAsync moves the re-render onto the component's
        /// dispatcher because the event can be raised from any thread. Any exception, for example
        /// after the component is gone, is swallowed so it cannot escape the async void method.
        /// </summary>
        private async void OnProgressChanged()
        {
            try { await InvokeAsync(StateHasChanged); } catch { }
        }

        /// <summary>
        /// Empties this backup's queue in the shared message store. With a null label and Id 12 the
        /// key is backup-12. With no model the key is backup-, which ProgressKey would give as
        /// empty instead.
        /// </summary>
        private void ClearProgressMessages()
        {
            try
            {
                var key = _model?.Label ?? $"backup-{_model?.Id}";
                if (string.IsNullOrWhiteSpace(key)) return;
                if (Globalne.PorukeByLabel.TryGetValue(key, out var q) && q != null)
                {
                    while (q.TryDequeue(out _)) { /* isprazni queue */ }
                }
            }
            catch { }
        }
        /// <summary>
        /// Same pattern as OnProgressChanged, raised when the shared message store changes.
        /// </summary>
        private async void OnPorukeChanged()
        {
            try { await InvokeAsync(StateHasChanged); } catch { }
        }

        /// <summary>
        /// Removes the static event subscriptions and stops the status timer and the hide
        /// countdown, so no callback targets this instance after it is removed.
        /// </summary>
        public void Dispose()
        {
            Globalne.OnPorukeChanged -= OnPorukeChanged;
            GlobalneProgress.OnProgressChanged -= OnProgressChanged;
            StopStatusTimer();
            _progressHideCts?.Cancel();
            _progressHideCts?.Dispose();
        }

        /// <summary>
        /// Last six messages queued for this backup, oldest first; for example, 10 queued messages
        /// give Skip 4, Take 6. An unknown key gives an empty sequence.
        /// </summary>
        private IEnumerable<string> _progressMessages
        {
            get
            {
                var key = _model?.Label ?? $"backup-{_model?.Id}";
                if (string.IsNullOrWhiteSpace(key)) return Enumerable.Empty<string>();
                if (!Globalne.PorukeByLabel.TryGetValue(key, out var q) || q == null) return Enumerable.Empty<string>();
                var all = q.ToArray();
                var take = Math.Min(all.Length, 6);
                return all.Skip(all.Length - take).Take(take);
            }
        }

        /// <summary>
        /// Loads the model only once: when none is loaded and no load is in flight. The last backup
        /// time is reloaded on every parameter set. If the edit modal is open, the status timer is
        /// made sure to run.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (BackupConfigService == null) return;
            if (_model == null && !_loading)
            {
                _loading = true;
                try
                {
                    _model = await BackupConfigService.GetBackupForConfigurationAsync(ConfigurationId);
                }
                finally { _loading = false; }
            }

            await LoadLastBackupTimestampAsync();

            if (_showModal) EnsureStatusTimer();
        }
        /// <summary>
        /// Starts the one-second IsBusy poll unless it is already running, so repeated calls from
        /// StartEdit, StartAdd and OnParametersSetAsync share one timer.
        /// </summary>
        private void EnsureStatusTimer()
        {
            if (_statusTimer != null) return;
            // Timer callbacks run on thread-pool threads, so the re-render goes through
            // InvokeAsync. A due time of 0 makes the first tick immediate, and errors are
            // swallowed so one bad tick does not end the timer.
            _statusTimer = new System.Threading.Timer(async _ =>
            {
                try
                {
                    var now = IsBusy;
                    // Going from idle to busy shows progress and cancels a pending hide from the
                    // run before.
                    if (!_wasRunning && now) { _showProgress = true; _progressHideCts?.Cancel(); }
                    // Going from busy to idle starts the five-second countdown instead of hiding
                    // at once, so the final state stays visible for a while.
                    if (_wasRunning && !now) { StartProgressHideCountdown(); }
                    _wasRunning = now;

                    await InvokeAsync(StateHasChanged);
                }
                catch { }
            }, null, 0, 1000);
        }

        /// <summary>
        /// Resets _wasRunning as well, so the next timer starts from idle and treats an ongoing run
        /// as a fresh start.
        /// </summary>
        private void StopStatusTimer()
        {
            _statusTimer?.Dispose();
            _statusTimer = null;
            _wasRunning = false;
        }
        /// <summary>
        /// Replaces any earlier countdown, so only the newest one can hide progress. After 5000 ms
        /// without cancellation it hides progress, empties this backup's message queue and
        /// re-renders.
        /// </summary>
        private void StartProgressHideCountdown()
        {
            _progressHideCts?.Cancel();
            _progressHideCts?.Dispose();
            _progressHideCts = new CancellationTokenSource();
            var token = _progressHideCts.Token;
            _ = Task.Run(async () =>
            {
                try
                {
                    // A cancel during the delay throws TaskCanceledException, which the catch
                    // below absorbs.
                    await Task.Delay(5000, token);
                    if (!token.IsCancellationRequested)
                    {
                        _showProgress = false;
                        ClearProgressMessages();
                        await InvokeAsync(StateHasChanged);
                    }
                }
                catch (TaskCanceledException) { }
            }, token);
        }
        /// <summary>
        /// Asks the scheduler for an immediate run, then polls every 750 ms for up to five minutes
        /// until the run looks finished, reloading the last backup time each round. Progress left
        /// from the previous run is cleared first, so the end checks below do not fire on old data.
        /// </summary>
        private async Task ManualBackupAsync()
        {
            // A second click while this method is still polling is ignored.
            if (_manualRunning) return;
            if (_model == null || _model.Id == 0 || !_model.Enabled) return;
            _manualRunning = true;
            _manualBackupError = null;
            ClearStructuredProgress();
            try
            {
                // False means the scheduler refused. The message below tells an active run apart
                // from a recent finish, after which the user is told to wait up to two minutes.
                var ok = await Scheduler.TriggerNowAsync(_model.Id);
                if (!ok)
                {
                    _manualBackupError = Scheduler.IsRunning(_model.Id)
                        ? "Bekap je već u toku."
                        : "Prethodni bekap je nedavno završen. Sačekajte do 2 minuta pre sledećeg pokušaja.";
                    return;
                }

                // Adds a line to this backup's shared message queue, under the same key as the
                // progress store.
                Globalne.DodajPorukuZa(ProgressKey, $"Ručno pokretanje poslato scheduler-u.");
                var timeout = TimeSpan.FromMinutes(5);
                var startUtc = DateTime.UtcNow;
                // Last backup time before the trigger, used as the baseline to notice a new
                // history row.
                var initialLast = _lastBackupLocal;
                bool started = false;

                // A five-minute limit with 750 ms pauses gives at most about 400 rounds. The limit
                // ends only the waiting here; it does not stop the scheduled run.
                while (DateTime.UtcNow - startUtc < timeout)
                {
                    await Task.Delay(750);

                    var running = IsRunningNow;
                    if (running) started = true;

                    var prg = CurrentProgress;
                    var prgRunning = prg?.IsRunning ?? false;

                    await LoadLastBackupTimestampAsync();
                    bool updatedTimestamp = _lastBackupLocal.HasValue && (!initialLast.HasValue || _lastBackupLocal.Value > initialLast.Value);

                    // Stops when any of these holds: a newer history time appeared; the scheduler
                    // was seen running and has now stopped; the progress entry reports it is no
                    // longer running; or nothing is running and progress stands at 95 percent or
                    // more.
                    if (updatedTimestamp || (started && !running) || (prg != null && !prgRunning) || (!running && prg != null && prg.Percent >= 95))
                        break;
                }
            }
            catch (Exception ex)
            {
                _manualBackupError = ex.Message;
            }
            finally
            {
                // Runs after a refusal, an exception or the end of polling, so the last backup
                // time is fresh and the button leaves its busy state in every case.
                await LoadLastBackupTimestampAsync();
                _manualRunning = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Opens the edit modal on a new record with defaults: enabled, 10 Hotelier copies, 5 each
        /// for ENU and BackOffice, FTP off and remote folder set to /.
        /// </summary>
        private void StartAdd()
        {
            _model = null;
            _work = new BackupModel
            {
                ConfigurationID = ConfigurationId,
                Enabled = true,
                BrojKopija = 10,
                KoristiFtp = false,
                RemoteFolder = "/",
                Times = new(),
                Ftps = new(),
                DodajEnu = false,
                DodajBo = false,
                BrojKopijaEnu = 5,
                BrojKopijaBo = 5
            };
            ResetState();
            _showModal = true;
            EnsureStatusTimer();
        }
        /// <summary>
        /// Edits a deep copy, so changes reach _model only through a successful SaveAsync.
        /// </summary>
        private void StartEdit()
        {
            if (_model == null) return;
            _work = Clone(_model);
            ResetState();
            _showModal = true;
            EnsureStatusTimer();
        }
        /// <summary>
        /// Closes the edit modal and any time modal or file picker in it, drops the work copy,
        /// stops the status poll and empties the message queue for this backup.
        /// </summary>
        private void CloseModal()
        {
            _showModal = false;
            ResetState();
            _work = null;
            StopStatusTimer();
            ClearProgressMessages();
        }

        /// <summary>
        /// Validates _work, and only when there are no errors normalizes it and sends it to create
        /// (Id 0) or update. On success the returned record becomes _model and the modal closes. On
        /// failure the modal stays open with the exception message in the error list.
        /// </summary>
        private async Task SaveAsync()
        {
            if (BackupConfigService == null || _work == null) return;

            _errors.Clear();
            ValidateForm();
            if (_errors.Count > 0) return;

            // Normalize runs after validation, so rules such as the non-empty remote folder are
            // checked against what the user entered, not against filled-in defaults.
            Normalize(_work);
            _saving = true;
            try
            {
                var saved = _work.Id == 0
                    ? await BackupConfigService.CreateAsync(_work)
                    : await BackupConfigService.UpdateAsync(_work);

                // The service's returned object becomes _model, so the summary and later edits see
                // any values the save assigned, such as a new Id.
                _model = saved;
                CloseModal();
                await LoadLastBackupTimestampAsync();
            }
            catch (Exception ex)
            {
                _errors.Add(ex.Message);
            }
            finally
            {
                _saving = false;
            }
        }
        /// <summary>
        /// Deletes the saved record after a browser confirm. An unsaved record (id 0) just closes
        /// the modal. On failure the message goes to the error list and the modal stays open.
        /// </summary>
        private async Task DeleteAsync()
        {
            if (BackupConfigService == null) return;
            var id = _model?.Id ?? _work?.Id ?? 0;
            if (id == 0)
            {
                CloseModal();
                return;
            }

            // Calls the browser's confirm dialog through JS interop; cancelling there leaves
            // everything unchanged.
            var ok = await JS.InvokeAsync<bool>("confirm", "Obrisati bekap konfiguraciju?");
            if (!ok) return;

            _saving = true;
            try
            {
                await BackupConfigService.DeleteAsync(id);
                _model = null;
                CloseModal();
                // The timestamp is cleared here because LoadLastBackupTimestampAsync is not called
                // after delete.
                _lastBackupLocal = null;
            }
            catch (Exception ex)
            {
                _errors.Add(ex.Message);
            }
            finally
            {
                _saving = false;
            }
        }

        /// <summary>
        /// Adds one message per broken rule: Hotelier copies at least 1; with FTP, at least one
        /// server and a non-blank remote folder; with ENU or BackOffice, a path and at least 1
        /// copy; and no time listed twice. ENU and BackOffice fields are checked only when their
        /// switch is on.
        /// </summary>
        private void ValidateForm()
        {
            if (_work == null) return;
            if (_work.BrojKopija < 1) _errors.Add("Broj kopija bekapa hoteliera ne može biti manji od 1!");
            if (_work.KoristiFtp)
            {
                if (_work.Ftps == null || _work.Ftps.Count == 0) _errors.Add("Odaberite bar jedan FTP server.");
                if (string.IsNullOrWhiteSpace(_work.RemoteFolder)) _errors.Add("Remote folder je obavezan kada je FTP čekiran!");
            }
            if (_work.DodajEnu && string.IsNullOrWhiteSpace(_work.EnuPutanja)) _errors.Add("ENU putanja je obavezna!");
            if (_work.DodajEnu && _work.BrojKopijaEnu < 1) _errors.Add("Broj kopija ENU ne može biti manja od 1!");
            if (_work.DodajBo && string.IsNullOrWhiteSpace(_work.BoPutanja)) _errors.Add("BO putanja je obavezna.");
            if (_work.DodajBo && _work.BrojKopijaBo < 1) _errors.Add("Broj kopija BO ne može biti manja od 1!");
            if (_work.Times != null && _work.Times.GroupBy(t => t.Time).Any(g => g.Count() > 1)) _errors.Add("Postoje duplikati vremena!");
        }

        /// <summary>
        /// Prepares the time modal for add or edit. For edit it copies the chosen entry's time into
        /// the input and keeps a reference to that entry, so nothing changes until save. A null
        /// Times list is replaced with an empty one first.
        /// </summary>
        private void OpenTimeModal(bool add, BackupTimeModel model = null)
        {
            if (_work == null) return;
            _timeEditAddMode = add;
            _timeModalError = null;
            _work.Times ??= new List<BackupTimeModel>();

            if (model != null)
            {
                _timeEditRef = model;
                _timeModalValue = new BackupTimeModel { Time = model.Time };
                _timeModalTimeValue = model.Time;
            }
            else
            {
                _timeEditRef = null;
                _timeModalValue = new BackupTimeModel();
                _timeModalTimeValue = null;
            }
            _timeModalVisible = true;
        }
        private void CloseTimeModal()
        {
            _timeModalVisible = false;
            _timeEditRef = null;
            _timeModalValue = new BackupTimeModel();
            _timeModalTimeValue = null;
            _timeModalError = null;
        }
        /// <summary>
        /// Puts the entered time into the list. It rejects a time another entry already has, and
        /// excludes the entry being edited by reference. For example, with 08:00 and 20:00 stored,
        /// changing 08:00 to 20:00 fails, while saving 08:00 unchanged succeeds.
        /// </summary>
        private void SaveTimeModal()
        {
            if (_work == null) return;
            if (_timeModalTimeValue == null)
            {
                _timeModalError = "Unesite vreme.";
                return;
            }
            _timeModalValue.Time = _timeModalTimeValue.Value;

            var list = _work.Times ?? (_work.Times = new List<BackupTimeModel>());
            if (_timeEditAddMode)
            {
                if (list.Any(x => x.Time == _timeModalValue.Time))
                {
                    _timeModalError = "Vreme već postoji.";
                    return;
                }
                // Adds a new instance, not the scratch object, so reusing _timeModalValue later
                // cannot change a stored entry.
                list.Add(new BackupTimeModel { Time = _timeModalValue.Time });
            }
            else if (_timeEditRef != null)
            {
                if (list.Any(x => !ReferenceEquals(x, _timeEditRef) && x.Time == _timeModalValue.Time))
                {
                    _timeModalError = "Vreme već postoji.";
                    return;
                }
                _timeEditRef.Time = _timeModalValue.Time;
            }
            CloseTimeModal();
        }
        /// <summary>
        /// Removes the exact entry by reference and closes the time modal if that entry was being
        /// edited, so a later save cannot write into a removed object.
        /// </summary>
        private void RemoveTime(BackupTimeModel tm)
        {
            if (_work?.Times == null) return;
            _work.Times.Remove(tm);
            if (ReferenceEquals(_timeEditRef, tm)) CloseTimeModal();
        }


        /// <summary>
        /// Adds an entry for the server when it is checked and missing, and removes it when it is
        /// unchecked and present; repeating the same state changes nothing.
        /// </summary>
        private void ToggleFtp(int ftpId, bool sel)
        {
            if (_work == null) return;
            _work.Ftps ??= new List<BackupFtpModel>();
            var cur = _work.Ftps.FirstOrDefault(f => f.FtpId == ftpId);

            if (sel && cur == null)
                _work.Ftps.Add(new BackupFtpModel { FtpId = ftpId });
            else if (!sel && cur != null)
                _work.Ftps.Remove(cur);
        }

        /// <summary>
        /// Fills in a default remote folder when FTP is on and then re-renders.
        /// </summary>
        private void OnFtpToggleChanged(ChangeEventArgs _)
        {
            if (_work?.KoristiFtp == true) PresetRemoteIfEmpty();
            StateHasChanged();
        }

        /// <summary>
        /// Fills a blank remote folder with /backups/{ConfigurationId}/ and makes sure it ends in a
        /// slash; for example, ConfigurationId 7 gives /backups/7/, and /data becomes /data/.
        /// </summary>
        private void PresetRemoteIfEmpty()
        {
            if (_work == null || !_work.KoristiFtp) return;
            if (string.IsNullOrWhiteSpace(_work.RemoteFolder))
                _work.RemoteFolder = $"/backups/{ConfigurationId}/";
            if (!_work.RemoteFolder.EndsWith("/"))
                _work.RemoteFolder += "/";
        }
        /// <summary>
        /// Accepts a real bool, or a string that bool.TryParse reads as true; anything else,
        /// including null, gives false.
        /// </summary>
        private bool ToBool(object v)
        {
            return v switch
            {
                bool b => b,
                string s => bool.TryParse(s, out var r) && r,
                _ => false
            };
        }
        /// <summary>
        /// Clears form errors and closes the time modal and file picker. It is used when opening
        /// and when closing the edit modal, so neither starts with leftovers.
        /// </summary>
        private void ResetState()
        {
            _errors.Clear();
            CloseTimeModal();
            HideFilePicker();
        }

        /// <summary>
        /// Opens the picker for a target. It opens in initialDir when given, else in the folder of
        /// the target's current path, else in drive mode. allowedExts replaces the default filter,
        /// and sortFilesByDateDesc lists files newest first.
        /// </summary>
        private void ShowFilePicker(FilePickTarget target, string initialDir = null, string[] allowedExts = null, bool sortFilesByDateDesc = false)
        {
            _filePickerTarget = target;
            _pendingSelectedFile = null;
            // Defaults are .zip for the Zip target and .fdb or .db otherwise.
            _allowedExtensions = allowedExts ?? (target == FilePickTarget.Zip ? new[] { ".zip" } : new[] { ".fdb", ".db" });
            _sortFilesByDateDesc = sortFilesByDateDesc;

            var currentPath = target switch
            {
                FilePickTarget.Enu => _work?.EnuPutanja,
                FilePickTarget.Bo => _work?.BoPutanja,
                _ => null
            };

            // When the stored path's folder no longer exists, SafeDirOf returns the common
            // application data folder, so the picker usually opens there rather than on the drive
            // list.
            var startDir = initialDir;
            if (string.IsNullOrWhiteSpace(startDir) && !string.IsNullOrWhiteSpace(currentPath))
            {
                var dir = SafeDirOf(currentPath);
                if (Directory.Exists(dir)) startDir = dir;
            }

            if (!string.IsNullOrWhiteSpace(startDir) && Directory.Exists(startDir))
            {
                _driveMode = false;
                _currentBrowsePath = startDir;
                LoadFsEntries();
            }
            else
            {
                EnterDriveMode();
            }
            _filePickerVisible = true;
        }

        /// <summary>
        /// Lists ready fixed and removable drives and clears the folder listing. A failure while
        /// querying drives is swallowed and leaves the list empty, which shows the no-drives
        /// message.
        /// </summary>
        private void EnterDriveMode()
        {
            _driveMode = true;
            _fsItems.Clear();
            _drives.Clear();
            try
            {
                foreach (var drive in DriveInfo.GetDrives().Where(d => d.IsReady && (d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)))
                {
                    var label = string.IsNullOrWhiteSpace(drive.VolumeLabel) ? "Drive" : drive.VolumeLabel;
                    _drives.Add(new DriveVm(drive.RootDirectory.FullName, label));
                }
            }
            catch { }
            _canGoUp = false;
        }

        private void ReturnToDrives()
        {
            EnterDriveMode();
        }

        /// <summary>
        /// Ignores a root that no longer exists, so the picker stays in drive mode.
        /// </summary>
        private void OpenDrive(string root)
        {
            if (!Directory.Exists(root)) return;
            _driveMode = false;
            _currentBrowsePath = root;
            LoadFsEntries();
        }

        /// <summary>
        /// Hides entries marked hidden or system, reparse points such as links, and names starting
        /// with a dot. If reading the attributes throws, the entry is hidden too.
        /// </summary>
        private static bool IsVisibleFs(FileSystemInfo fsi)
        {
            try
            {
                var attrs = fsi.Attributes;
                if ((attrs & FileAttributes.Hidden) != 0) return false;
                if ((attrs & FileAttributes.System) != 0) return false;
                if ((attrs & FileAttributes.ReparsePoint) != 0) return false; // izbegni junction/symlink
                                                                              // opcionalno filteruj hidden na Unix-like:
                if (fsi.Name.StartsWith(".")) return false;
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Refills the listing for _currentBrowsePath: visible folders first, then visible files
        /// with an allowed extension, newest first when requested. A missing folder or an
        /// enumeration error ends the fill early. The up flag is recomputed in every case.
        /// </summary>
        private void LoadFsEntries()
        {
            if (_driveMode) return; // u driveMode ne puštamo direktno

            _fsItems.Clear();
            try
            {
                if (!Directory.Exists(_currentBrowsePath)) return;
                // folderi
                foreach (var d in Directory.EnumerateDirectories(_currentBrowsePath))
                {
                    DirectoryInfo di;
                    try { di = new DirectoryInfo(d); } catch { continue; }
                    if (!IsVisibleFs(di)) continue;
                    _fsItems.Add(new FileSystemEntryVm(di.Name, di.FullName, true, null, di.LastWriteTimeUtc));
                }

                // fajlovi po filteru
                var fileInfos = new List<FileSystemEntryVm>();
                foreach (var f in Directory.EnumerateFiles(_currentBrowsePath))
                {
                    FileInfo fi;
                    try { fi = new FileInfo(f); } catch { continue; }
                    if (!IsVisibleFs(fi)) continue;
                    // Extension includes the dot and is compared without regard to case, so X.FDB
                    // matches .fdb. A file without an extension has an empty extension and is
                    // never listed.
                    if (!_allowedExtensions.Contains(fi.Extension, StringComparer.OrdinalIgnoreCase)) continue;
                    fileInfos.Add(new FileSystemEntryVm(fi.Name, fi.FullName, false, fi.Length, fi.LastWriteTimeUtc));
                }

                if (_sortFilesByDateDesc)
                    fileInfos = fileInfos.OrderByDescending(x => x.ModifiedUtc).ToList();

                _fsItems.AddRange(fileInfos);
            }
            catch { /* filesystem error -> ostavi prazno */ }
            UpdateCanGoUp();
        }





        /// <summary>
        /// Up is possible when the current path differs from its root once trailing slashes are
        /// ignored. For example, C:\ against root C:\ gives false, and C:\Data gives true.
        /// </summary>
        private void UpdateCanGoUp()
        {
            if (_driveMode) { _canGoUp = false; return; }

            try
            {
                var root = Path.GetPathRoot(_currentBrowsePath) ?? _currentBrowsePath; // "C:\"
                _canGoUp = !string.Equals(root.TrimEnd('\\', '/'), _currentBrowsePath.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
            }
            catch { _canGoUp = false; }
        }
        /// <summary>
        /// A folder removed since the listing was built is ignored, and the current listing stays
        /// as it is.
        /// </summary>
        private void OpenDir(string fullPath)
        {
            if (!Directory.Exists(fullPath)) return;
            _currentBrowsePath = fullPath;
            LoadFsEntries();
        }
        /// <summary>
        /// Moves to the parent folder, or back to the drive list when already at a root, when there
        /// is no parent, or when the lookup throws.
        /// </summary>
        private void GoUp()
        {
            if (_driveMode) return;

            if (!_canGoUp)
            {
                EnterDriveMode(); // vrati se na listu diskova
                return;
            }
            try
            {
                var parent = Directory.GetParent(_currentBrowsePath);
                if (parent != null)
                {
                    _currentBrowsePath = parent.FullName;
                    LoadFsEntries();
                }
                else
                {
                    EnterDriveMode(); // fallback
                }
            }
            catch { EnterDriveMode(); }
        }

        private void SelectFile(string path)
        {
            _pendingSelectedFile = path;
        }
        /// <summary>
        /// Applies the pending file to the picker's target. ENU and BackOffice set the path in
        /// _work. Zip hides the picker and, when opened from the restore button, runs the restore
        /// on that file.
        /// </summary>
        private async Task ConfirmFileSelection()
        {
            if (string.IsNullOrWhiteSpace(_pendingSelectedFile)) return;
            try
            {
                if (_filePickerTarget == FilePickTarget.Enu && _work != null) { _work.EnuPutanja = _pendingSelectedFile; HideFilePicker(); }
                else if (_filePickerTarget == FilePickTarget.Bo && _work != null) { _work.BoPutanja = _pendingSelectedFile; HideFilePicker(); }
                else if (_filePickerTarget == FilePickTarget.Zip)
                {
                    // Copied before HideFilePicker, because hiding clears _pendingSelectedFile.
                    var picked = _pendingSelectedFile; // samo putanja od usera (ne info-save)
                    HideFilePicker();
                    if (_restoreAfterPick) await RestoreFromSelectedZipAsync(picked);
                }
            }
            catch (TaskCanceledException)
            {
                Log.Warning("ConfirmFileSelection canceled by framework.");
                // ignore
            }
        }

        /// <summary>
        /// Resets all picker state, including drive mode, so the next ShowFilePicker starts from a
        /// clean listing.
        /// </summary>
        private void HideFilePicker()
        {
            _filePickerVisible = false;
            _filePickerTarget = FilePickTarget.None;
            _pendingSelectedFile = null;
            _fsItems.Clear();
            _drives.Clear();
            _driveMode = true;
            _canGoUp = false;
        }
        /// <summary>
        /// Looks up the configuration's backup folder in the database. If it is missing or does not
        /// exist on disk, it alerts; otherwise it opens the picker there for zip files, newest
        /// first, with the restore armed for confirmation.
        /// </summary>
        private async Task RestoreFromBackupAsync()
        {
            if (_model == null || _model.Id == 0) return;

            try
            {
                var folder = await GetConfigurationBackupFolderAsync();
                if (string.IsNullOrWhiteSpace(folder) || !Directory.Exists(folder!))
                {
                    try { await JS.InvokeVoidAsync("alert", "Nije pronađen bekap folder konfiguracije."); } catch (TaskCanceledException) { }
                    return;
                }

                _restoreAfterPick = true;
                ShowFilePicker(FilePickTarget.Zip, initialDir: folder, allowedExts: new[] { ".zip" }, sortFilesByDateDesc: true);

                await InvokeAsync(StateHasChanged);
            }
            catch (TaskCanceledException)
            {
                Log.Warning("RestoreFromBackupAsync canceled by framework.");
                // ignore benign cancellation
            }
            catch (Exception ex)
            {
                Log.Error(ex, "RestoreFromBackupAsync: greška pri otvaranju filepicker-a");
                try { await JS.InvokeVoidAsync("alert", "Greška: " + ex.Message); } catch (TaskCanceledException) { }
            }
        }
        /// <summary>
        /// Returns null on any database error; the caller treats that the same as a configuration
        /// with no backup folder.
        /// </summary>
        private async Task<string?> GetConfigurationBackupFolderAsync()
        {
            try
            {
                return await Db.Set<ConfigurationModel>()
                    .Where(c => c.Id == ConfigurationId)
                    .Select(c => c.BackupFolder)
                    .FirstOrDefaultAsync();
            }
            catch { return null; }
        }
        /// <summary>
        /// Restores from a chosen zip. The zip is extracted into a restored folder next to it.
        /// Among the files that came from this archive, the newest .fbk wins: it is rebuilt into an
        /// .fdb with gbak and then deleted. Without one, the newest .db, .sqlite or .sqlite3 file,
        /// then the newest .sql, is reported as the result with no further processing. Percent goes
        /// 5, 20, 30, then ticks up to 88, then 95 and 100.
        /// </summary>
        private async Task RestoreFromSelectedZipAsync(string zipPath)
        {
            _restoreRunning = true;
            _restoreError = null;

            // Opens the verbose modal with a fresh log before any check, so even an early error is
            // shown there.
            OpenRestoreVerbose();
            var restoreSuccessfull = false;
            try
            {
                if (string.IsNullOrWhiteSpace(zipPath) || !File.Exists(zipPath))
                {
                    _restorePhase = "Greška";
                    _restoreError = "Odabrani ZIP fajl ne postoji.";
                    AppendRestoreLog(_restoreError);
                    return;
                }

                var folder = Path.GetDirectoryName(zipPath)!;
                string restoredFolder = Path.Combine(folder, "restored");
                // CreateDirectory does nothing when the folder exists, so repeated restores from
                // the same folder reuse it.
                Directory.CreateDirectory(restoredFolder);

                // 1) Ekstrakcija ZIP-a
                _restorePhase = "Ekstrakcija ZIP-a";
                _restorePercent = 5;
                AppendRestoreLog($"Ekstrakcija: \"{zipPath}\" → \"{restoredFolder}\"");
                // Extraction runs on a thread-pool thread so the component stays responsive. Files
                // from an earlier extraction are overwritten rather than causing an error.
                await Task.Run(() => ZipFile.ExtractToDirectory(zipPath, restoredFolder, overwriteFiles: true));
                _restorePercent = 20;
                AppendRestoreLog("Ekstrakcija završena.");

                // Only files that this archive holds are looked at below, so leftovers of an
                // earlier restore in the same folder are never picked.
                HashSet<string> extracted;
                using (var archive = ZipFile.OpenRead(zipPath))
                    extracted = archive.Entries.Select(e => Path.GetFullPath(Path.Combine(restoredFolder, e.FullName))).ToHashSet();

                // 2) Dump 
                var dumpFile = Directory.EnumerateFiles(restoredFolder, "*.fbk", SearchOption.AllDirectories)
                    .Where(extracted.Contains)
                    .OrderByDescending(p => new FileInfo(p).LastWriteTimeUtc)
                    .FirstOrDefault();

                string extractedFile;
                string outputPath;
                if (!string.IsNullOrWhiteSpace(dumpFile))
                {
                    extractedFile = dumpFile!;
                    // The timestamp suffix is dropped from the output name; for example,
                    // hotel_12345678.fbk gives hotel.fdb inside the restored folder.
                    var baseNameNoExt = RemoveTimestampSuffix(Path.GetFileNameWithoutExtension(dumpFile!));
                    AppendRestoreLog($"Pronađeni FBK dump: \"{dumpFile}\"");

                    // 3) gbak ispod iposle ovog koda=>
                    outputPath = Path.Combine(restoredFolder, $"{baseNameNoExt}.fdb");
                    // gbak's -c creates a new database, so an earlier result with the same name is
                    // deleted first.
                    if (File.Exists(outputPath)) TryDelete(outputPath);

                    var baseDir = AppContext.BaseDirectory;
                    // gbak.exe is expected next to the application binaries; without it the
                    // restore stops with an error naming that folder.
                    var gbak = Path.Combine(baseDir, "gbak.exe");
                    if (!File.Exists(gbak))
                    {
                        _restorePhase = "Greška";
                        _restoreError = $"Nedostaje gbak.exe u folderu aplikacije ({baseDir}).";
                        AppendRestoreLog(_restoreError);
                        return;
                    }

                    // Credentials come from the shared Globalne.Ostalo settings, with the stored
                    // password decrypted here. QuoteArg quotes each value for the command line.
                    var password = EncryptionService.Decrypt(Helper.Globalne.Ostalo.DatabasePassword);
                    var gbakArgs =
                        $"-c -v -user {QuoteArg(Helper.Globalne.Ostalo.DatabaseUsername)} -password {QuoteArg(password)} \"{dumpFile}\" \"{outputPath}\"";
                    // Same argument text with the password replaced by ***, used only for the log
                    // line.
                    var gbakArgsForLog =
                        $"-c -v -user {QuoteArg(Helper.Globalne.Ostalo.DatabaseUsername)} -password *** \"{dumpFile}\" \"{outputPath}\"";

                    _restorePhase = "Restore (gbak)";
                    _restorePercent = 30;
                    AppendRestoreLog($"Pokrećem: {gbak} {gbakArgsForLog}");

                    // gbak reports no percentage here, so the ticker moves the bar from 30 toward
                    // 88 in steps of 1 every 1200 ms, about 70 seconds at most.
                    StartRestoreTicker(cap: 88, step: 1, intervalMs: 1200);

                    (int code, string _, string err) =
                        await RunProcessAsync(
                            gbak,
                            gbakArgs,
                            false,
                            restoredFolder,
                            onOut: s => AppendProcessLine("gbak", s, false),
                            onErr: s => AppendProcessLine("gbak", s, true));

                    StopRestoreTicker();

                    // Any non-zero exit code counts as failure; gbak's own messages are already in
                    // the log through the callbacks.
                    if (code != 0)
                    {
                        _restorePhase = "Greška";
                        _restoreError = $"Restore (gbak) neuspešan. Kod: {code}";
                        AppendRestoreLog(_restoreError);
                        return;
                    }
                    restoreSuccessfull = true;
                    _restorePercent = 95;
                }
                else
                {
                    // Without a dump, a SQLite database file from the archive is offered as the
                    // result as it is.
                    var sqliteDb = Directory.EnumerateFiles(restoredFolder, "*.*", SearchOption.AllDirectories)
                    .Where(p => Path.GetExtension(p).Equals(".db", StringComparison.OrdinalIgnoreCase)
                             || Path.GetExtension(p).Equals(".sqlite", StringComparison.OrdinalIgnoreCase)
                             || Path.GetExtension(p).Equals(".sqlite3", StringComparison.OrdinalIgnoreCase))
                    .Where(extracted.Contains)
                    .OrderByDescending(p => new FileInfo(p).LastWriteTimeUtc)
                    .FirstOrDefault();

                    if (!string.IsNullOrWhiteSpace(sqliteDb))
                    {
                        AppendRestoreLog($"Pronađena SQLite baza: \"{sqliteDb}\"");
                        _restorePhase = "Završeno (SQLite)";
                        _restorePercent = 100;
                        _restoreResultPath = sqliteDb;

                        AppendRestoreLog("ZIP je raspakovan u 'restored' folder. Nema dodatne obrade za SQLite bekap.");
                        return;
                    }

                    // Next, an .sql dump is offered as the result file only; it is not imported.
                    var sqlDump = Directory.EnumerateFiles(restoredFolder, "*.sql", SearchOption.AllDirectories)
                        .Where(extracted.Contains)
                        .OrderByDescending(p => new FileInfo(p).LastWriteTimeUtc)
                        .FirstOrDefault();

                    if (!string.IsNullOrWhiteSpace(sqlDump))
                    {
                        AppendRestoreLog($"Pronađen SQLite SQL dump: \"{sqlDump}\"");
                        _restorePhase = "Završeno (SQLite dump)";
                        _restorePercent = 100;
                        _restoreResultPath = sqlDump;
                        AppendRestoreLog("ZIP je raspakovan u 'restored' folder. Automatizovan uvoz .sql dump-a se ne izvršava.");
                        return;
                    }
                    _restorePhase = "Greška";
                    _restoreError = "U ZIP arhivi nije pronađen FBK ili SQLite fajl (.db/.sqlite/.sqlite3/.sql).";
                    AppendRestoreLog(_restoreError);
                    return;
                }
                // The extracted dump is deleted only after a successful gbak run, so a failed
                // restore keeps it for another attempt.
                if (restoreSuccessfull && !string.IsNullOrWhiteSpace(extractedFile))
                {
                    TryDelete(extractedFile);
                    AppendRestoreLog($"Obrisan dump: \"{extractedFile}\"");
                }
                _restorePhase = "Završeno";
                _restorePercent = 100;
                _restoreResultPath = outputPath;
                AppendRestoreLog($"Restore uspešno završen. Putanja: \"{outputPath}\"");
            }
            catch (TaskCanceledException)
            {
                _restorePhase = "Otkazano";
                AppendRestoreLog("Restore otkazan od strane okvira.");
                Log.Warning("RestoreFromSelectedZipAsync canceled by framework.");
            }
            catch (Exception ex)
            {
                _restorePhase = "Greška";
                _restoreError = ex.Message;
                AppendRestoreLog("Greška: " + ex.Message);
                Log.Error(ex, "Greška pri restore-u iz ZIP-a");
            }
            finally
            {
                // Clearing the flag here re-enables closing, stops the ticker on its next tick,
                // and lets the result or error alert render.
                _restoreRunning = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Wraps a value in double quotes so a Windows program's command-line parser reads it back
        /// unchanged. Backslashes before a quote are doubled plus one, backslashes at the end are
        /// doubled, and other backslashes stay as they are. For example, a\"b gives "a\\\"b",
        /// C:\dir\ gives "C:\dir\\", and an empty or null value gives "".
        /// </summary>
        private static string QuoteArg(string value)
        {
            if (string.IsNullOrEmpty(value)) return "\"\"";
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (var ch in value)
            {
                if (ch == '\\') { backslashes++; continue; }
                if (ch == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    sb.Append('\\', backslashes);
                    sb.Append(ch);
                }
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Deletion errors such as a locked or missing file are ignored; callers go on either way.
        /// </summary>
        private static void TryDelete(string path)
        {
            try { File.Delete(path); } catch { }
        }

        /// <summary>
        /// Removes a trailing timestamp of 8 or 14 digits that follows a separator or sits in
        /// parentheses. For example, hotel_12345678 and hotel(12345678) give hotel.
        /// hotel_1234567890 and hotel12345678 stay unchanged, because the digits are not 8 or 14
        /// long or no separator comes before them.
        /// </summary>
        private static string RemoveTimestampSuffix(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return name;
            var patterns = new[]
            {
                @"([_\-\s\.])\d{8}(\d{6})?$",   // _YYYYMMDD(_HHmmss), -..., space..., .dot...
                @"\(\d{8}(\d{6})?\)$"           // (YYYYMMDD(HHmmss))
            };
            foreach (var pat in patterns)
            {
                var rx = new Regex(pat, RegexOptions.Compiled);
                var m = rx.Match(name);
                // The match starts at the separator or the opening parenthesis, so the cut drops
                // that character as well.
                if (m.Success) return name.Substring(0, m.Index);
            }
            return name;
        }

        /// <summary>
        /// Starts a process and returns its exit code and collected output. Without the shell,
        /// stdout and stderr are redirected and read line by line; each line is appended to a
        /// buffer and passed to the matching callback on a thread-pool thread. With the shell,
        /// nothing is redirected and both strings come back empty.
        /// </summary>
        private static async Task<(int exitCode, string stdOut, string stdErr)>
            RunProcessAsync(
                string fileName,
                string arguments,
                bool useShell,
                string workingDir = null,
                Action<string> onOut = null,
                Action<string> onErr = null,
                CancellationToken cancellationToken = default)
        {
            var psi = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                UseShellExecute = useShell,
                CreateNoWindow = true,
                WorkingDirectory = workingDir ?? Environment.CurrentDirectory
            };
            if (!useShell)
            {
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;
            }

            using var proc = new Process { StartInfo = psi };
            var stdOut = new StringBuilder();
            var stdErr = new StringBuilder();

            if (!useShell)
            {
                proc.OutputDataReceived += (_, e) =>
                {
                    if (e.Data != null)
                    {
                        stdOut.AppendLine(e.Data);
                        onOut?.Invoke(e.Data);
                    }
                };
                proc.ErrorDataReceived += (_, e) =>
                {
                    if (e.Data != null)
                    {
                        stdErr.AppendLine(e.Data);
                        onErr?.Invoke(e.Data);
                    }
                };
            }

            // Handlers are attached before Start, and the reads begin right after it, so no early
            // output lines are lost.
            proc.Start();

            if (!useShell)
            {
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();
            }
            // Waits until the process exits with no timeout.
            await proc.WaitForExitAsync(CancellationToken.None);
            return (proc.ExitCode, stdOut.ToString(), stdErr.ToString());
        }

        /// <summary>
        /// Deep copy: times and FTP links are new objects in new lists, so edits to _work never
        /// reach _model. Null lists in the source become empty lists.
        /// </summary>
        private static BackupModel Clone(BackupModel src)
        {
            return new BackupModel
            {
                Id = src.Id,
                ConfigurationID = src.ConfigurationID,
                Label = src.Label,
                Enabled = src.Enabled,
                BrojKopija = src.BrojKopija,
                KoristiFtp = src.KoristiFtp,
                RemoteFolder = src.RemoteFolder,

                DodajEnu = src.DodajEnu,
                EnuPutanja = src.EnuPutanja,
                BrojKopijaEnu = src.BrojKopijaEnu,

                DodajBo = src.DodajBo,
                BoPutanja = src.BoPutanja,
                BrojKopijaBo = src.BrojKopijaBo,

                Times = src.Times?.Select(t => new BackupTimeModel { Id = t.Id, Time = t.Time, BackupId = t.BackupId }).ToList() ?? new(),
                Ftps = src.Ftps?.Select(f => new BackupFtpModel { Id = f.Id, FtpId = f.FtpId, BackupId = f.BackupId }).ToList() ?? new()
            };
        }
        /// <summary>
        /// Cleans a model before save. Times are de-duplicated (keeping the first) and sorted. With
        /// FTP off, the servers and remote folder are dropped. With FTP on, the folder is made
        /// absolute with forward slashes and a trailing slash. ENU or BackOffice switched off
        /// clears that path and copy count, and negative counts become 0.
        /// </summary>
        private static void Normalize(BackupModel m)
        {
            if (m.Times != null)
            {
                m.Times = m.Times
                    .GroupBy(t => t.Time)
                    .Select(g => g.First())
                    .OrderBy(t => t.Time)
                    .ToList();
            }

            if (!m.KoristiFtp)
            {
                m.Ftps?.Clear();
                m.RemoteFolder = null;
            }
            else
            {
                // Example: " backups\daily " becomes "backups/daily" after the replace and trim,
                // and then "/backups/daily/".
                if (string.IsNullOrWhiteSpace(m.RemoteFolder)) m.RemoteFolder = "/";
                m.RemoteFolder = m.RemoteFolder.Replace('\\', '/').Trim();
                if (!m.RemoteFolder.StartsWith('/')) m.RemoteFolder = "/" + m.RemoteFolder;
                if (!m.RemoteFolder.EndsWith('/')) m.RemoteFolder += "/";
            }

            if (!m.DodajEnu)
            {
                m.EnuPutanja = null;
                m.BrojKopijaEnu = 0;
            }
            if (!m.DodajBo)
            {
                m.BoPutanja = null;
                m.BrojKopijaBo = 0;
            }
            if (m.BrojKopija < 0) m.BrojKopija = 0;
            if (m.BrojKopijaEnu < 0) m.BrojKopijaEnu = 0;
            if (m.BrojKopijaBo < 0) m.BrojKopijaBo = 0;
        }

        /// <summary>
        /// Returns the folder part of a path when that folder exists. Otherwise, including on a
        /// path-parsing error, it returns the common application data folder.
        /// </summary>
        private string SafeDirOf(string path)
        {
            try
            {
                var d = Path.GetDirectoryName(path);
                if (!string.IsNullOrWhiteSpace(d) && Directory.Exists(d)) return d;
            }
            catch { }
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        /// <summary>
        /// Reads the newest history row for the saved backup, ordered by finish time and then start
        /// time. It takes its finish time, or its start time when unfinished, and converts it to
        /// local time. Any failure or missing model leaves null. The finally re-render runs in
        /// every case.
        /// </summary>
        private async Task LoadLastBackupTimestampAsync()
        {
            try
            {
                if (Db == null || _model == null || _model.Id == 0)
                {
                    _lastBackupLocal = null;
                    return;
                }
                var id = _model.Id;

                var result = await Db.BackupHistories
                    .Where(h => h.BackupModelId == id)
                    .OrderByDescending(h => h.FinishedUtc)
                    .ThenByDescending(h => h.StartedUtc)
                    .Select(h => new
                    {
                        FinishedUtc = h.FinishedUtc,
                        StartedUtc = h.StartedUtc
                    })
                    .FirstOrDefaultAsync();

                if (result != null)
                {
                    // FinishedUtc equal to default marks a run with no finish time, so its start
                    // time is shown instead.
                    var utc = (result.FinishedUtc != default ? result.FinishedUtc : result.StartedUtc);
                    _lastBackupLocal = utc.ToLocalTime();
                }
                else
                {
                    _lastBackupLocal = null;
                }
            }
            catch
            {
                _lastBackupLocal = null;
            }
            finally
            {
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Clearing the rows means the next open shows the spinner and fresh data rather than the
        /// old list.
        /// </summary>
        private void CloseHistoryModal()
        {
            _historyModalVisible = false;
            _history.Clear();
        }

        /// <summary>
        /// Maps status text case-insensitively to a badge class: success green, partialsuccess
        /// yellow with dark text, failed red. Canceled, unknown and blank statuses are grey.
        /// </summary>
        private static string GetStatusClass(string? status)
        {
            if (string.IsNullOrWhiteSpace(status)) return "bg-secondary";

            return status.ToLowerInvariant() switch
            {
                "success" => "bg-success",
                "partialsuccess" => "bg-warning text-dark",
                "failed" => "bg-danger",
                "canceled" => "bg-secondary",
                _ => "bg-secondary"
            };
        }

        /// <summary>
        /// Formats elapsed time in three ranges. For example, 45 s gives 45s, 90 s gives 1m 30s,
        /// and 3 h 5 min gives 3h 5m. A missing time, or an end not after the start, gives a dash.
        /// </summary>
        private static string FormatDuration(DateTime startedUtc, DateTime finishedUtc)
        {
            if (startedUtc == default || finishedUtc == default || finishedUtc <= startedUtc)
                return "-";

            var span = finishedUtc - startedUtc;
            if (span.TotalSeconds < 60) return $"{span.TotalSeconds:0}s";
            if (span.TotalMinutes < 60) return $"{(int)span.TotalMinutes}m {span.Seconds}s";
            return $"{(int)span.TotalHours}h {span.Minutes}m";
        }

        /// <summary>
        /// Loads up to 300 history rows for the saved backup, newest first. On a database error the
        /// previous list stays; the loading flag is always reset and the view re-rendered.
        /// </summary>
        private async Task LoadHistoryAsync()
        {
            if (Db == null || _model == null || _model.Id == 0) return;

            _historyLoading = true;
            try
            {
                var id = _model.Id;
                var list = await Db.BackupHistories
                    .Where(h => h.BackupModelId == id)
                    .OrderByDescending(h => h.FinishedUtc)
                    .ThenByDescending(h => h.StartedUtc)
                    .Take(300)
                    .ToListAsync();

                _history = list;
            }
            catch { }
            finally
            {
                _historyLoading = false;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Shows the modal first, so its spinner appears while the rows load.
        /// </summary>
        private async Task OpenHistoryModalAsync()
        {
            if (_model == null || _model.Id == 0) return;
            _historyModalVisible = true;
            await LoadHistoryAsync();
        }


        /// <summary>
        /// Like RunProcessAsync but always redirected, and it streams a file into the process's
        /// standard input. Output reading starts before the copy, so a process that writes while
        /// reading cannot fill its output pipe and stall.
        /// </summary>
        private static async Task<(int exitCode, string stdOut, string stdErr)>
            RunProcessWithStdInFileAsync(
                string fileName,
                string arguments,
                string inputFilePath,
                string? workingDir = null,
                Action<string>? onOut = null,
                Action<string>? onErr = null,
                CancellationToken cancellationToken = default)
        {
            var psi = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = workingDir ?? Environment.CurrentDirectory,

                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };

            using var proc = new Process { StartInfo = psi };
            var stdOut = new StringBuilder();
            var stdErr = new StringBuilder();

            proc.OutputDataReceived += (_, e) =>
            {
                if (e.Data != null) { stdOut.AppendLine(e.Data); onOut?.Invoke(e.Data); }
            };
            proc.ErrorDataReceived += (_, e) =>
            {
                if (e.Data != null) { stdErr.AppendLine(e.Data); onErr?.Invoke(e.Data); }
            };

            proc.Start();
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();

            using (var fs = File.OpenRead(inputFilePath))
            {
                await fs.CopyToAsync(proc.StandardInput.BaseStream, cancellationToken);
            }
            // Closing stdin after the copy signals end of input, so a program reading until end of
            // input can finish.
            proc.StandardInput.Close();

            await proc.WaitForExitAsync(CancellationToken.None);
            return (proc.ExitCode, stdOut.ToString(), stdErr.ToString());
        }

        /// <summary>
        /// Fills and shows the simple message modal, with an optional file path as a link, and
        /// re-renders at once.
        /// </summary>
        private void ShowRestoreModal(string title, string message, string? filePath = null)
        {
            _restoreMsgTitle = title;
            _restoreMsgText = message;
            _restoreMsgPath = filePath;
            _restoreMsgModalVisible = true;
            StateHasChanged();
        }
        private void CloseRestoreModal()
        {
            _restoreMsgModalVisible = false;
            _restoreMsgTitle = null;
            _restoreMsgText = null;
            _restoreMsgPath = null;
        }

        /// <summary>
        /// Opens File Explorer on the machine running this code, not in the user's browser. For a
        /// file it opens the containing folder with that file selected; for a folder it opens the
        /// folder itself. A path that does not exist gives an alert instead.
        /// </summary>
        private async Task OpenInExplorerAsync(string path)
        {
            try
            {
                string dirToOpen = null;
                string args;

                if (File.Exists(path))
                {
                    dirToOpen = Path.GetDirectoryName(path);
                    args = $"/select,\"{path}\"";
                }
                else if (Directory.Exists(path))
                {
                    dirToOpen = path;
                    args = $"\"{dirToOpen}\"";
                }
                else
                {
                    try { await JS.InvokeVoidAsync("alert", "Putanja ne postoji."); } catch (TaskCanceledException) { }
                    return;
                }

                var psi = new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = args,
                    UseShellExecute = true
                };
                // The Process object is disposed at once; this only releases the handle and does
                // not end Explorer.
                Process.Start(psi)?.Dispose();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "OpenInExplorerAsync: greška pri otvaranju {Path}", path);
                try { await JS.InvokeVoidAsync("alert", "Ne mogu da otvorim File Explorer: " + ex.Message); } catch (TaskCanceledException) { }
            }
        }

        /// <summary>
        /// Resets phase, percent, log, result path and ticker before showing the modal, so a new
        /// restore never shows the previous run's output.
        /// </summary>
        private void OpenRestoreVerbose()
        {
            _restoreVerboseVisible = true;
            _restorePercent = 0;
            _restorePhase = "Priprema";
            while (_restoreLog.TryDequeue(out _)) { }  // resetuj log
            _restoreResultPath = null;
            StopRestoreTicker();
            StateHasChanged();
        }

        /// <summary>
        /// Clears the same state on close. _restoreError is left as it is, and the next restore
        /// resets it when it starts.
        /// </summary>
        private void CloseRestoreVerbose()
        {
            _restoreVerboseVisible = false;
            _restorePhase = null;
            _restorePercent = 0;
            while (_restoreLog.TryDequeue(out _)) { }
            _restoreResultPath = null;
            StopRestoreTicker();
        }

        /// <summary>
        /// Writes a tool output line to the restore log with the tool name in front. A line that
        /// already starts with gbak: or gbak! (any case) is kept as it is. Otherwise stdout lines
        /// get tool: and stderr lines get tool!; for example, restoring table X on stdout becomes
        /// gbak: restoring table X. Blank lines are dropped.
        /// </summary>
        private void AppendProcessLine(string tool, string line, bool isError)
        {
            if (string.IsNullOrWhiteSpace(line)) return;
            var trimmed = line.TrimStart();

            // detekcija "gbak: ..." / "gbak! ..."
            var tl = tool.ToLowerInvariant();
            var tr = trimmed.ToLowerInvariant();
            if (tr.StartsWith(tl + ":") || tr.StartsWith(tl + "!"))
            {
                AppendRestoreLog(trimmed);
                return;
            }

            var sep = isError ? "!" : ":";
            AppendRestoreLog($"{tool}{sep} {trimmed}");
        }
        /// <summary>
        /// Adds a local-time stamp, queues the line, and drops the oldest lines beyond 1000. It
        /// then schedules a render, yields so the new line is in the DOM, and scrolls the log. It
        /// is safe to call from process output threads because the UI work goes through
        /// InvokeAsync.
        /// </summary>
        private void AppendRestoreLog(string message)
        {
            var line = $"[{DateTime.Now:HH:mm:ss}] {message}";
            _restoreLog.Enqueue(line);
            while (_restoreLog.Count > 1000 && _restoreLog.TryDequeue(out _)) { }

            _ = InvokeAsync(async () =>
            {
                StateHasChanged();
                await Task.Yield();
                await ScrollRestoreLogToBottomAsync();
            });
        }

        /// <summary>
        /// Does nothing when the verbose modal is hidden; script errors, for example from a stale
        /// element reference, are swallowed.
        /// </summary>
        private async Task ScrollRestoreLogToBottomAsync()
        {
            try
            {
                if (!_restoreVerboseVisible) return;
                await JS.InvokeVoidAsync("bkpScrollToBottom", _restoreLogEl);
            }
            catch (TaskCanceledException) { }
            catch { }
        }

        /// <summary>
        /// Raises the restore percent by step toward maxPercent, at most once per minIntervalMs.
        /// For example, at 40 percent with the last bump 100 ms ago and a 200 ms interval, nothing
        /// changes; at 87 percent with step 5 and max 88, the result is 88.
        /// </summary>
        private void BumpRestoreProgressToward(int maxPercent, int step = 1, int minIntervalMs = 200)
        {
            if (_restorePercent >= maxPercent) return;
            var now = DateTime.UtcNow;
            if ((now - _lastProgressBumpUtc).TotalMilliseconds < minIntervalMs) return;

            _restorePercent = (int)Math.Min(maxPercent, _restorePercent + step);
            _lastProgressBumpUtc = now;
            _ = InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Replaces any running ticker. The first tick comes after one interval and then repeats.
        /// Each tick adds the step up to the cap, and the ticker disposes itself once
        /// _restoreRunning is false.
        /// </summary>
        private void StartRestoreTicker(int cap = 88, int step = 1, int intervalMs = 1200)
        {
            _restoreTickerCap = cap;
            _restoreTickerStep = Math.Max(1, step);

            _restoreTicker?.Dispose();
            _restoreTicker = new System.Threading.Timer(async _ =>
            {
                try
                {
                    if (!_restoreRunning) { StopRestoreTicker(); return; }

                    if (_restorePercent >= _restoreTickerCap) return;
                    _restorePercent = (int)Math.Min(_restoreTickerCap, _restorePercent + _restoreTickerStep);
                    await InvokeAsync(StateHasChanged);
                }
                catch { /* ignore tick errors */ }
            }, null, intervalMs, intervalMs);
        }

        /// <summary>
        /// Safe to call repeatedly; a null ticker is skipped.
        /// </summary>
        private void StopRestoreTicker()
        {
            _restoreTicker?.Dispose();
            _restoreTicker = null;
        }

        /// <summary>
        /// Tries the page script first, which opens the path in the browser. If the interop call
        /// throws, it falls back to opening Explorer on the server.
        /// </summary>
        private async Task OpenOnClientAsync(string path)
        {
            try
            {
                await JS.InvokeVoidAsync("bkpOpenFileOrFolder", path);
            }
            catch
            {
                await OpenInExplorerAsync(path);
            }
        }

        /// <summary>
        /// Decides how a step shown as Running is drawn; other states pass through. It is drawn as
        /// Done when the scheduler or the progress entry has stopped, when a step keyed final is
        /// Done, or when any later step is Done, Skipped or Error. An enu step is also Done once
        /// the phase mentions backoffice or final. For example, steps hotelier Running and enu Done
        /// during a run show hotelier as Done.
        /// </summary>
        private static GlobalneProgress.StepState GetEffectiveState(GlobalneProgress.StepInfo s, GlobalneProgress.RunProgress prg, bool isRunningNow)
        {
            if (s.State != GlobalneProgress.StepState.Running) return s.State;
            if (!isRunningNow || !prg.IsRunning) return GlobalneProgress.StepState.Done;

            var final = prg.Steps.FirstOrDefault(x => string.Equals(x.Key, "final", StringComparison.OrdinalIgnoreCase));
            if (final?.State == GlobalneProgress.StepState.Done) return GlobalneProgress.StepState.Done;

            // IndexOf finds the step by reference, so only steps after this one in the list are
            // inspected.
            int idx = prg.Steps.IndexOf(s);
            for (int i = idx + 1; i < prg.Steps.Count; i++)
            {
                var next = prg.Steps[i];
                if (next.State is GlobalneProgress.StepState.Done or GlobalneProgress.StepState.Skipped or GlobalneProgress.StepState.Error)
                    return GlobalneProgress.StepState.Done;
            }

            if (string.Equals(s.Key, "enu", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(prg.Phase))
            {
                var p = prg.Phase.ToLowerInvariant();
                if (p.Contains("backoffice") || p.Contains("final")) return GlobalneProgress.StepState.Done;
            }

            return s.State;
        }
    }
}
