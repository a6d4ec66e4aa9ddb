/*
 * A page at /access-denied that renders only a fixed heading and an empty paragraph. It takes no
 * parameters and does nothing besides rendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace BackupMonitor.Service.Components.Pages.Account
{
    [Route("/access-denied")]
    public class AccessDenied : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }



        [Inject] private SignalRHubService signalRHubService { get; set; }
        [Inject] private BackupMonitor.Service.Interfaces.IEncryptionService EncryptionService { get; set; }
        [Inject] private BackupMonitor.Data.Services.DebugModeService DebugModeService { get; set; }
        [Inject] private BackupMonitor.Service.Interfaces.IConfigurationService ConfigurationService { get; set; }
        [Inject] private BackupMonitor.Service.Interfaces.IFtpService FtpService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The text is one raw markup frame, so it is inserted as HTML and not encoded or built
            // element by element.
            builder.AddMarkupContent(0, "<h3>pristup odbijen</h3>\r\n<p></p>");
        }
    }
}
