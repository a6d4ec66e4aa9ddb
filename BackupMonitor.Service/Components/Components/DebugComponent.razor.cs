/*
 * Keeps this component's rendering in step with the debug mode flag. It subscribes to
 * DebugModeService's change event in OnInitialized, re-renders on each change, and unsubscribes in
 * Dispose. Blazor sets the injected services before OnInitialized runs.
 */
using BackupMonitor.Data;
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Components.Components;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace BackupMonitor.Service.Components.Components;

public partial class DebugComponent : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private SignalRHubService signalRHubService { get; set; } = null!;
    [Inject] private IEncryptionService EncryptionService { get; set; } = null!;
    [Inject] private DebugModeService DebugModeService { get; set; } = null!;
    [Inject] private IConfigurationService ConfigurationService { get; set; } = null!;
    [Inject] private IFtpService FtpService { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;

    protected override void OnInitialized()
    {
        DebugModeService.OnDebugModeChanged += OnDebugModeChanged;
    }
    /// <summary>
    /// The new flag value is ignored. InvokeAsync moves the re-render onto the renderer's
    /// dispatcher, because the event may be raised from another thread.
    /// </summary>
    private void OnDebugModeChanged(bool isDebugMode) => InvokeAsync(StateHasChanged);

    public void Dispose()
    {
        DebugModeService.OnDebugModeChanged -= OnDebugModeChanged;
    }

}
