/*
 * A Blazor component that marks itself for interactive server rendering through its own nested
 * render-mode attribute, with the shared services injected.
 */
namespace BackupMonitor.Service.Components.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BackupMonitor.Service;
using BackupMonitor.Service.Services;
using static Services.SignalRHubService;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Data.Services;
using BackupMonitor.Data;

[SignalRStatus.ServerRenderMode]
public class SignalRStatus : ComponentBase
{
    [Inject] private SignalRHubService signalRHubService { get; set; }
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private IEncryptionService EncryptionService { get; set; }
    [Inject] private DebugModeService DebugModeService { get; set; }
    [Inject] private IConfigurationService ConfigurationService { get; set; }
    [Inject] private IFtpService FtpService { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }

    /// <summary>
    /// Overriding Mode to return InteractiveServer lets the attribute on the class set that render
    /// mode; as a private nested type it can be used only inside this class.
    /// </summary>
    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => RenderMode.InteractiveServer;
    }
}
