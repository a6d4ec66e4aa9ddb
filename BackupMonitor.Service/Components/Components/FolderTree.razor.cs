/*
 * A recursive Blazor tree of folders. Each instance lists the subfolders of its Path, and for
 * every expanded entry it renders a nested FolderTree for that subfolder. Expansion state is held
 * per instance in expandedFolders, keyed by full path. Selection clicks at any depth are forwarded
 * upward through OnFolderSelected, and SelectedPath is passed down so the chosen folder is
 * highlighted at whatever level it appears.
 */
namespace BackupMonitor.Service.Components.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using BackupMonitor.Service;
using BackupMonitor.Service.Services;
using static Services.SignalRHubService;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Data.Services;
using BackupMonitor.Data;

public class FolderTree : ComponentBase
{
    [Parameter] public string Path { get; set; }
    [Parameter] public EventCallback<string> OnFolderSelected { get; set; }
    [Parameter] public string SelectedPath { get; set; }
    [Inject] private DiskService DiskService { get; set; }
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private SignalRHubService signalRHubService { get; set; }
    [Inject] private IEncryptionService EncryptionService { get; set; }
    [Inject] private DebugModeService DebugModeService { get; set; }
    [Inject] private IConfigurationService ConfigurationService { get; set; }
    [Inject] private IFtpService FtpService { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }

    /// <summary>
    /// Loaded once in OnInitialized, so a later change to Path does not reload the list.
    /// </summary>
    private IEnumerable<DirectoryInfo> directories;
    private HashSet<string> expandedFolders = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (directories == null)
        {
            builder.AddMarkupContent(0, "<p>Loading...</p>");
            return;
        }

        // A folder that could not be read also ends here, because a failed load leaves an empty
        // sequence.
        if (!directories.Any())
        {
            builder.AddMarkupContent(1, "<p style=\"color:gray;font-size:smaller;\">(prazno)</p>");
            return;
        }

        builder.OpenElement(2, "ul");
        builder.AddAttribute(3, "class", "treeview-list");

        foreach (var dir in directories)
        {
            builder.OpenElement(4, "li");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "treeview-folder " + (SelectedPath == dir.FullName ? "selected" : ""));
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectFolder(dir.FullName)));

            builder.OpenElement(8, "button");
            builder.AddAttribute(9, "class", "treeview-toggle");
            // Stopping propagation keeps an arrow click from also reaching the span's select
            // handler, so the arrow only expands or collapses.
            builder.AddEventStopPropagationAttribute(10, "onclick", true);
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Toggle(dir.FullName)));
            builder.AddContent(12, expandedFolders.Contains(dir.FullName) ? "▼" : "▶");
            builder.CloseElement();

            builder.AddMarkupContent(13, "\n                    ");
            builder.AddMarkupContent(14, "<span style=\"font-size:1.1em;\">📁</span>\n                    ");
            builder.AddContent(15, dir.Name);
            builder.CloseElement();

            if (expandedFolders.Contains(dir.FullName))
            {
                builder.OpenComponent<FolderTree>(16);
                builder.AddComponentParameter(17, "Path", dir.FullName);
                // Wrapping this level's callback passes each nested selection unchanged up to the
                // outermost tree's handler.
                builder.AddComponentParameter(18, "OnFolderSelected", EventCallback.Factory.Create<string>(this, OnFolderSelected));
                builder.AddComponentParameter(19, "SelectedPath", SelectedPath);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        try
        {
            directories = DiskService.GetDirectories(Path);
        }
        catch
        {
            // Any exception from the load shows as the empty placeholder instead of failing the
            // render.
            directories = Enumerable.Empty<DirectoryInfo>();
        }
    }

    private void Toggle(string folder)
    {
        // HashSet.Add returns false when the folder is already present, so one call flips between
        // expanded and collapsed.
        if (!expandedFolders.Add(folder))
            expandedFolders.Remove(folder);
    }

    private async Task SelectFolder(string path)
    {
        // Clicking a folder name both flips its expansion and reports it as selected.
        Toggle(path);
        await OnFolderSelected.InvokeAsync(path);
    }
}
