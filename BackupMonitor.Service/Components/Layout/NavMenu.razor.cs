/*
 * Declares only the seven services injected into the navigation menu. Blazor assigns each one
 * before the component initializes; the null! initializers only silence nullable warnings until
 * then.
 */
using BackupMonitor.Data;
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Components.Components;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace BackupMonitor.Service.Components.Layout;

public partial class NavMenu : ComponentBase

{
    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private SignalRHubService signalRHubService { get; set; } = null!;
    [Inject] private IEncryptionService EncryptionService { get; set; } = null!;
    [Inject] private DebugModeService DebugModeService { get; set; } = null!;
    [Inject] private IConfigurationService ConfigurationService { get; set; } = null!;
    [Inject] private IFtpService FtpService { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;

}
