/*
 * Drives a tree of disk drives. It loads the drive list once on initialization and tracks which
 * drives are expanded by name. When a folder is picked, it records the path and passes it to the
 * parent through OnFolderSelected.
 */
using BackupMonitor.Data;
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Components.Components;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace BackupMonitor.Service.Components.Components;

public partial class DiskTreeView : ComponentBase
{
    // Properties
    [Inject] private DiskService DiskService { get; set; } = null!;
    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private SignalRHubService signalRHubService { get; set; } = null!;
    [Inject] private IEncryptionService EncryptionService { get; set; } = null!;
    [Inject] private DebugModeService DebugModeService { get; set; } = null!;
    [Inject] private IConfigurationService ConfigurationService { get; set; } = null!;
    [Inject] private IFtpService FtpService { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;

    [Parameter] public EventCallback<string> OnFolderSelected { get; set; }
    
    private IEnumerable<DriveInfo>? drives;
    private string? selectedPath;

    // Expanded drives
    private HashSet<string> expandedDrives = new();

    protected override void OnInitialized()
    {
        drives = DiskService.GetDrives();
    }

    private void ToggleDrive(string driveName)
    {
        // HashSet.Add returns false when the name is already present, so one call toggles the
        // drive: for "C:\" the first call adds it and the second removes it. Names match exactly
        // and case-sensitively.
        if (!expandedDrives.Add(driveName))
            expandedDrives.Remove(driveName);
    }

    private async Task OnFolderSelectedHandler(string path)
    {
        selectedPath = path;
        // selectedPath is set before the callback, so it holds the new value even when no parent
        // handler is bound; in that case InvokeAsync simply completes.
        await OnFolderSelected.InvokeAsync(path);
    }
}
