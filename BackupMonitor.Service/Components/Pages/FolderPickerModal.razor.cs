/*
 * A modal dialog for browsing to a folder, or to a file when IsFilePicker is set, that reports the
 * choice to its parent. The parent drives visibility through IsOpen and IsOpenChanged, and nothing
 * renders while IsOpen is false. The child browser reports each pick to OnFolderSelected, which
 * stores it in SelectedPath and calls a JS function named scrollToTop on the overlay. Ok sends the
 * path through OnOk, Cancel sends null, and both then Close, which clears the path and asks the
 * parent to close.
 */
using BackupMonitor.Data.Services;
using BackupMonitor.Service;
using BackupMonitor.Service.Components.Components;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace BackupMonitor.Service.Components.Pages
{
    public class FolderPickerModal : ComponentBase
    {
        [Parameter] public bool IsOpen { get; set; }
        /// <summary>
        /// Raised with false by Close. The modal never changes IsOpen itself, so it only disappears
        /// once the parent passes false back in.
        /// </summary>
        [Parameter] public EventCallback<bool> IsOpenChanged { get; set; }
        /// <summary>
        /// Receives the chosen path from Ok, or null from both the close button and Cancel.
        /// </summary>
        [Parameter] public EventCallback<string?> OnOk { get; set; }
        [Parameter] public string Naslov {  get; set; }        
        [Parameter] public bool IsFilePicker { get; set; } = false;
        /// <summary>
        /// Passed on to FileBrowser only in file-picker mode. The default accepts .zip, .rar and
        /// .7z.
        /// </summary>
        [Parameter] public string[] AllowedExtensions { get; set; } = new[] { ".zip", ".rar", ".7z" };


        [Inject] private IJSRuntime JS { get; set; }



        [Inject] private SignalRHubService signalRHubService { get; set; }
        [Inject] private IEncryptionService EncryptionService { get; set; }
        [Inject] private DebugModeService DebugModeService { get; set; }
        [Inject] private IConfigurationService ConfigurationService { get; set; }
        [Inject] private IFtpService FtpService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }


        /// <summary>
        /// Holds the latest path picked in the child browser. It is null after Close, so the modal
        /// reopens with no path shown.
        /// </summary>
        private string? SelectedPath;
        /// <summary>
        /// Captured from the overlay div, which is the element passed to scrollToTop.
        /// </summary>
        private ElementReference ModalContentRef;

        private const string CssScope = "b-pns5k8mjv7";

        /// <summary>
        /// The overlay covers the viewport at z-index 1060. The dialog sits one level higher so it
        /// stays above the overlay.
        /// </summary>
        private const string OverlayStyle =
            "position:fixed; overflow-y:auto; top:0; left:0; width:100vw; height:100vh ;background:rgba(0,0,0,0.3);z-index:1060;";

        private const string DialogStyle =
            "position:fixed; top:10vh; left:50%; transform:translateX(-50%); background:white; z-index:1061; " +
            "padding:1.5rem; border-radius:8px; min-width:400px; max-width:90vw; max-height:80vh; " +
            "overflow-y:auto; box-sizing:border-box;";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!IsOpen)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "style", OverlayStyle);
            builder.AddAttribute(2, CssScope);
            // The capture runs on each render while the modal is open, so the reference follows
            // the current overlay element.
            builder.AddElementReferenceCapture(3, value => ModalContentRef = value);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "style", DialogStyle);
            builder.AddAttribute(6, CssScope);

            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "type", "button");
            builder.AddAttribute(9, "class", "modal-close-btn");
            // The close button routes through Cancel, so the parent gets null in OnOk before it is
            // asked to close.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(11, "title", "Zatvori");
            builder.AddAttribute(12, CssScope);
            builder.AddMarkupContent(13, "&times;");
            builder.CloseElement();

            builder.OpenElement(14, "h6");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "p");
            builder.AddAttribute(17, "style", "color:var(--primary)");
            builder.AddAttribute(18, CssScope);
            // Falls back to "Izaberite" when no title was passed.
            builder.AddContent(19, Naslov ?? "Izaberite");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(20, $"<hr {CssScope}>");

            // The path row and its "Selektuj" button exist only once something has been picked, so
            // Ok can be reached only with a non-empty path.
            if (!string.IsNullOrEmpty(SelectedPath))
            {
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "selected-path-row");
                builder.AddAttribute(23, CssScope);
                builder.AddMarkupContent(24, $"<div class=\"selected-path-label\" {CssScope}><b {CssScope}>Trenutna putanja:</b></div>");

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "selected-path-value");
                builder.AddAttribute(27, CssScope);
                builder.AddContent(28, SelectedPath);
                builder.CloseElement();

                builder.OpenElement(29, "button");
                builder.AddAttribute(30, "class", "btn btn-primary btn-ok-small");
                builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Ok));
                builder.AddAttribute(32, "disabled", string.IsNullOrEmpty(SelectedPath));
                builder.AddAttribute(33, CssScope);
                builder.AddContent(34, "Selektuj");
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.AddMarkupContent(35, $"<hr {CssScope}>");

            // Picks FileBrowser or FolderBrowser. Both feed the same OnFolderSelected handler, and
            // both get the current SelectedPath so they can mark the current pick.
            if (IsFilePicker)
            {
                builder.OpenComponent<FileBrowser>(36);
                builder.AddComponentParameter(37, "SelectedFile", SelectedPath);
                builder.AddComponentParameter(38, "OnFileSelected", EventCallback.Factory.Create<string>(this, OnFolderSelected));
                builder.AddComponentParameter(39, "AllowedExtensions", AllowedExtensions);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<FolderBrowser>(40);
                builder.AddComponentParameter(41, "SelectedPath", SelectedPath);
                builder.AddComponentParameter(42, "OnFolderSelected", EventCallback.Factory.Create<string>(this, OnFolderSelected));
                builder.CloseComponent();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Stores the pick before the JS call, so the path row shows up on the re-render that
        /// follows the event.
        /// </summary>
        private async Task OnFolderSelected(string path)
        {
            SelectedPath = path;
            await JS.InvokeVoidAsync("scrollToTop", ModalContentRef);
        }

        private async Task Ok()
        {
            // The parent sees the path before Close clears it and requests closing.
            await OnOk.InvokeAsync(SelectedPath);
            await Close();
        }

        private async Task Cancel()
        {
            await OnOk.InvokeAsync(null); // ili se može ne slati ništa
            await Close();
        }

        /// <summary>
        /// SelectedPath is cleared before the parent is asked to close, so a reopened modal starts
        /// empty.
        /// </summary>
        private async Task Close()
        {
            SelectedPath = null;
            await IsOpenChanged.InvokeAsync(false);
        }
    }
}
