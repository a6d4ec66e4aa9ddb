/*
 * Holds the injected services for the reconnect dialog and adds no behaviour of its own here. The
 * renderer fills every property before initialization, so none is null when rendering or lifecycle
 * code first reads it.
 */
using BackupMonitor.Data;
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Components.Components;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace BackupMonitor.Service.Components.Layout;

public partial class ReconnectModal : ComponentBase
{
    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private SignalRHubService signalRHubService { get; set; } = null!;
    [Inject] private IEncryptionService EncryptionService { get; set; } = null!;
    [Inject] private DebugModeService DebugModeService { get; set; } = null!;
    [Inject] private IConfigurationService ConfigurationService { get; set; } = null!;
    [Inject] private IFtpService FtpService { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;

}
