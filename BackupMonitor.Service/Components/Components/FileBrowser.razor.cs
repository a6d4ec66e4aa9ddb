/*
 * A Blazor component that lets the user pick a file from the machine's fixed or removable drives.
 * It starts from a drive list and walks down through folders. OnInitialized fills the drive list
 * and seeds the name filter from AllowedExtensions. Clicks on drives, folders and the up entry go
 * through LoadDirectory, which refills Directories and Files and moves CurrentDirectory.
 * BuildRenderTree shows the drive list while CurrentDirectory is empty and the folder contents
 * otherwise. Choosing a file highlights it and passes its full path to OnFileSelected.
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

public class FileBrowser : ComponentBase
{
    [Parameter] public string SelectedFile { get; set; }
    [Parameter] public EventCallback<string> OnFileSelected { get; set; }
    /// <summary>
    /// Read only in OnInitialized, where it is joined into ExtensionsInput, so a later change to
    /// this parameter does not reach the filter.
    /// </summary>
    [Parameter] public string[] AllowedExtensions { get; set; }

    [Inject] private IJSRuntime JS { get; set; }
    [Inject] private SignalRHubService signalRHubService { get; set; }
    [Inject] private IEncryptionService EncryptionService { get; set; }
    [Inject] private DebugModeService DebugModeService { get; set; }
    [Inject] private IConfigurationService ConfigurationService { get; set; }
    [Inject] private IFtpService FtpService { get; set; }
    [Inject] private NavigationManager NavManager { get; set; }

    private List<string> Drives = new();
    private List<string> Directories = new();
    private List<string> Files = new();

    /// <summary>
    /// Set to the drive root chosen in EnterDrive and kept while browsing below it, so GoUp can
    /// tell when a parent would leave the drive.
    /// </summary>
    private string SelectedDrive = null;
    /// <summary>
    /// Null or empty means the drive list is showing; otherwise it is the folder whose contents are
    /// listed.
    /// </summary>
    private string CurrentDirectory = null;

    /// <summary>
    /// Comma-separated text matched against file names in LoadDirectory; empty or whitespace lists
    /// every file.
    /// </summary>
    private string ExtensionsInput { get; set; } = "";

    /// <summary>
    /// True only when a drive is open and the view is at that drive's own root, for example both
    /// values being "C:\".
    /// </summary>
    private bool IsRoot => !string.IsNullOrEmpty(SelectedDrive) && CurrentDirectory == SelectedDrive;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each sequence number belongs to one place in this method so Blazor's diff can match
        // frames between renders; the numbers must stay unique and unchanged.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "folder-browser-container");
        if (string.IsNullOrEmpty(CurrentDirectory))
        {
            builder.AddMarkupContent(2, "<div class=\"fb-header mb-2\"><span class=\"fw-bold\">Izaberite disk:</span></div>\r\n        ");
            builder.OpenElement(3, "ul");
            builder.AddAttribute(4, "class", "list-group fb-list");
            foreach (var drive in Drives)
            {
                builder.OpenElement(5, "li");
                builder.AddAttribute(6, "class", "list-group-item list-group-item-action fb-folder");
                builder.AddAttribute(7, "style", "cursor:pointer");
                // Each foreach iteration has its own drive variable, so every list item's click
                // opens its own drive.
                builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EnterDrive(drive)));
                builder.AddMarkupContent(9, "<i class=\"bi bi-hdd me-1\"></i> ");
                builder.AddContent(10, drive);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(11, "ul");
            builder.AddAttribute(12, "class", "list-group fb-list");

            builder.OpenElement(13, "li");
            builder.AddAttribute(14, "class", "list-group-item list-group-item-action fb-folder");
            builder.AddAttribute(15, "style", "cursor:pointer; background:#f6f8fa;");
            // The up entry appears at every level inside a drive; at the drive root GoUp returns
            // to the drive list.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoUp));
            builder.AddMarkupContent(17, "<i class=\"bi bi-arrow-up-square me-1\"></i> ...\r\n            ");
            builder.CloseElement();

            foreach (var dir in Directories)
            {
                builder.OpenElement(18, "li");
                builder.AddAttribute(19, "class", "list-group-item list-group-item-action fb-folder");
                builder.AddAttribute(20, "style", "cursor:pointer");
                builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EnterDirectory(dir)));
                builder.AddMarkupContent(22, "<i class=\"bi bi-folder me-1\"></i> ");
                builder.AddContent(23, Path.GetFileName(dir));
                builder.CloseElement();
            }

            foreach (var file in Files)
            {
                builder.OpenElement(24, "li");
                // Files holds full paths, so the active highlight shows only when SelectedFile is
                // that same full path.
                builder.AddAttribute(25, "class", "list-group-item list-group-item-action fb-file " + (SelectedFile == file ? "active" : ""));
                builder.AddAttribute(26, "style", "cursor:pointer");
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectFile(file)));
                builder.AddMarkupContent(28, "<i class=\"bi bi-file-earmark me-1\"></i> ");
                builder.AddContent(29, Path.GetFileName(file));
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // DriveInfo.Name yields roots such as "C:\", which EnterDrive later uses as the first
        // CurrentDirectory.
        Drives = DriveInfo.GetDrives()
                          .Where(d => d.DriveType == DriveType.Fixed || d.DriveType == DriveType.Removable)
                          .Select(d => d.Name)
                          .ToList();

        SelectedDrive = null;
        CurrentDirectory = null;

        // Preload ekstenzije iz parametra, ako postoje
        if (AllowedExtensions != null && AllowedExtensions.Length > 0)
            ExtensionsInput = string.Join(',', AllowedExtensions);
    }

    private void EnterDrive(string drive)
    {
        SelectedDrive = drive;
        CurrentDirectory = drive;
        LoadDirectory(CurrentDirectory);
    }

    private void GoToRoot()
    {
        SelectedDrive = null;
        CurrentDirectory = null;
        Directories.Clear();
        Files.Clear();
    }

    private void LoadDirectory(string path)
    {
        // A null or empty path leaves the lists as they are and triggers no re-render.
        if (string.IsNullOrEmpty(path)) return;

        try
        {
            // Hidden and system folders and the named Windows folders are dropped. The rest are
            // sorted case-insensitively by name and kept as full paths, so EnterDirectory can load
            // them directly.
            Directories = Directory.GetDirectories(path)
                .Select(d => new DirectoryInfo(d))
                .Where(d => !d.Attributes.HasFlag(FileAttributes.System)
                         && !d.Attributes.HasFlag(FileAttributes.Hidden)
                         && !string.Equals(d.Name, "$RECYCLE.BIN", StringComparison.OrdinalIgnoreCase)
                         && !string.Equals(d.Name, "System Volume Information", StringComparison.OrdinalIgnoreCase)
                         && !string.Equals(d.Name, "$WinREAgent", StringComparison.OrdinalIgnoreCase)
                )
                .OrderBy(d => d.Name, StringComparer.OrdinalIgnoreCase)
                .Select(d => d.FullName)
                .ToList();

            var filter = ExtensionsInput?.Trim();
            if (!string.IsNullOrWhiteSpace(filter))
            {
                // Example: "bak, zip" gives ["bak","zip"]. A file passes if its name contains any
                // part anywhere, ignoring case, so "bak" matches both "db.bak" and "bakery.txt".
                var parts = filter.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

                Files = Directory.GetFiles(path)
                    .Where(f => parts.Any(p => Path.GetFileName(f).IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0))
                    .OrderBy(f => Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }
            else
            {
                Files = Directory.GetFiles(path)
                    .OrderBy(f => Path.GetFileName(f), StringComparer.OrdinalIgnoreCase)
                    .ToList();
            }

            // CurrentDirectory moves only after both lists loaded, so a folder whose read throws
            // leaves the view at the previous folder.
            CurrentDirectory = path;
        }
        catch
        {
            // On any exception both lists are emptied while CurrentDirectory keeps its old value.
            Directories = new List<string>();
            Files = new List<string>();
        }

        // Runs after both the success and the failure path, so either result is shown.
        StateHasChanged();
    }


    private static readonly string[] ExcludedFolders = new[]
    {
      "$RECYCLE.BIN",
      "System Volume Information",
      "Recovery",
      "MSOCache",
      "Config.Msi"
};

    private void EnterDirectory(string dir)
    {
        LoadDirectory(dir);
    }

    private void GoUp()
    {
        // Directory.GetParent gives null for a drive root, so going up from "C:\" falls to
        // GoToRoot and the drive list.
        var parent = Directory.GetParent(CurrentDirectory);

        // Example: from "C:\Data\Logs" the parent "C:\Data" starts with "C:\" and is loaded.
        if (parent != null && parent.FullName.StartsWith(SelectedDrive))
        {
            LoadDirectory(parent.FullName);
        }
        else
        {
            GoToRoot();
        }
    }

    private async Task SelectFile(string file)
    {
        // Assigned here so the active highlight shows at once, before the parent handles the
        // callback.
        SelectedFile = file;
        await OnFileSelected.InvokeAsync(file);
    }

    /// <summary>
    /// Reloads the current folder so a changed ExtensionsInput takes effect.
    /// </summary>
    private void ApplyExtensions() => LoadDirectory(CurrentDirectory);

    /// <summary>
    /// Example: " bak, .zip" gives [".bak", ".zip"]; null or whitespace input gives an empty array.
    /// </summary>
    private string[] ParseExtensions(string input)
    {
        if (string.IsNullOrWhiteSpace(input))
            return Array.Empty<string>();
        return input.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(e => e.StartsWith('.') ? e : "." + e)
                    .ToArray();
    }

}
