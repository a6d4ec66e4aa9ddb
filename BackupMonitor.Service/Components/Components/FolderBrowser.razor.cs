/*
 * A Blazor component that browses folders one level at a time, starting from the fixed and
 * removable drives reported by DiskService. LoadRoot fills Folders with drives and clears
 * CurrentPath. LoadFolders replaces Folders with the visible subfolders of a path and sets
 * CurrentPath. Clicking a folder opens it and reports its path through OnFolderSelected. The up
 * entry steps back one level and reports the parent path, or an empty string once back at the
 * drive list.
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
using System.Management;

public class FolderBrowser : ComponentBase
{
    [Parameter] public string SelectedPath { get; set; }
    [Parameter] public EventCallback<string> OnFolderSelected { get; set; }

    [Inject] private DiskService DiskService { get; set; }
    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private SignalRHubService signalRHubService { get; set; }
    [Inject] private IEncryptionService EncryptionService { get; set; }
    [Inject] private DebugModeService DebugModeService { get; set; }
    [Inject] private IConfigurationService ConfigurationService { get; set; }
    [Inject] private IFtpService FtpService { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }


    /// <summary>
    /// At the drive list this holds one DirectoryInfo per drive root; inside a folder it holds that
    /// folder's visible subfolders.
    /// </summary>
    private List<DirectoryInfo> Folders = new();
    /// <summary>
    /// Null at the drive list, which also hides the up entry. Otherwise it is the opened folder
    /// with trailing backslashes trimmed, so a drive root is kept as "C:".
    /// </summary>
    private string CurrentPath;
    private ElementReference ListRef;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "ul");
        builder.AddAttribute(1, "class", "treeview-list");
        builder.AddElementReferenceCapture(2, reference => ListRef = reference);

        if (!string.IsNullOrEmpty(CurrentPath))
        {
            builder.OpenElement(3, "li");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "treeview-folder");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateUp));
            builder.AddMarkupContent(7, "<span style=\"font-size:1.1em;\">⬆\uFE0F</span> ...\r\n            ");
            builder.CloseElement();
            builder.CloseElement();
        }

        foreach (var dir in Folders)
        {
            builder.OpenElement(8, "li");
            builder.OpenElement(9, "span");
            // Compared against full paths such as "D:\Backup", so SelectedPath must use the same
            // form to be highlighted.
            builder.AddAttribute(10, "class", "treeview-folder " + (SelectedPath == dir.FullName ? "selected" : ""));
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectFolder(dir.FullName)));
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "treeview-icon");
            // A drive root such as "D:\" passes IsDriveRoot after trimming, so it gets the larger
            // disk icon.
            builder.AddAttribute(14, "style", "font-size:" + (IsDriveRoot(dir.FullName) ? "1.4rem" : "1.1rem") + ";");
            builder.AddContent(15, IsDriveRoot(dir.FullName) ? "🖴" : "📁");
            builder.CloseElement();
            builder.AddMarkupContent(16, "\r\n                ");
            builder.AddContent(17, dir.Name);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        LoadRoot();
    }

    private void LoadRoot()
    {
        Folders = DiskService.GetDrives()
                .Where(d => d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)
                .Select(d => new DirectoryInfo(d.Name))
                .ToList();

        CurrentPath = null;
    }

    /// <summary>
    /// A folder or drive that cannot be read leaves the current list and path as they were and
    /// gives false.
    /// </summary>
    private bool LoadFolders(string path)
    {
        try
        {
            var dir = new DirectoryInfo(path);
            Folders = DiskService.GetDirectories(dir.FullName)
                                 .Where(d => !d.Attributes.HasFlag(FileAttributes.System)
                                          && !d.Attributes.HasFlag(FileAttributes.Hidden)
                                          && !string.Equals(d.Name, "$RECYCLE.BIN", StringComparison.OrdinalIgnoreCase)
                                          && !string.Equals(d.Name, "System Volume Information", StringComparison.OrdinalIgnoreCase))
                                 .OrderBy(d => d.Name)
                                 .ToList();
            // "C:\" becomes "C:", the form IsDriveRoot recognises when NavigateUp decides whether
            // to return to the drive list.
            CurrentPath = dir.FullName.TrimEnd('\\');
            return true;
        }
        catch
        {
            return false;
        }
    }

    private async Task SelectFolder(string path)
    {
        // The folder is loaded before the callback, so its contents are ready when the parent
        // reacts; one that cannot be read is not reported.
        if (LoadFolders(path))
            await OnFolderSelected.InvokeAsync(path);
    }

    private async Task NavigateUp()
    {
        if (string.IsNullOrEmpty(CurrentPath))  // već iznad root diskova
        {
            LoadRoot();
            await OnFolderSelected.InvokeAsync(""); // SelectedPath je sad ""
            return;
        }

        var currentDir = new DirectoryInfo(CurrentPath);

        // Ako je current već DRIVE (npr. "D:"), parent će ti biti null ili neodređen
        if (currentDir.Parent == null || IsDriveRoot(CurrentPath))
        {
            LoadRoot();
            await OnFolderSelected.InvokeAsync(""); // samo SelectedPath = "" bez prefixa!
        }
        else
        {
            // Example: from "C:\Data\Logs" the parent "C:\Data" is listed and reported; from "C:"
            // the drive list returns instead.
            LoadFolders(currentDir.Parent.FullName);
            await OnFolderSelected.InvokeAsync(currentDir.Parent.FullName);
        }
    }

    private bool IsDriveRoot(string path)
    {
        if (string.IsNullOrEmpty(path)) return false;
        // Re-root diskovi su npr. "D:", "E:" bez ičega drugog
        path = path.TrimEnd('\\');
        // Example: "E:\" trims to "E:" and counts as a root; "E:\Data" or "\\server\share" does
        // not.
        return path.Length == 2 && char.IsLetter(path[0]) && path[1] == ':';
    }

}
