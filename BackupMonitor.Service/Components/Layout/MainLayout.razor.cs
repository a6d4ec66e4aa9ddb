/*
 * Re-renders the layout whenever any code calls NotifyNaslovChanged. That method raises a static
 * event shared by every layout instance, which each layout subscribes to in OnInitialized and
 * unsubscribes from in Dispose. The layout also exposes the running assembly's version as text. It
 * prefers the file's product version and falls back to the assembly version.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Routing;
using BackupMonitor.Data;
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Components.Components;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Services;
using BackupMonitor.Service.Helper;
using System.Text.Json;
using FluentFTP;
using FluentFTP.Exceptions;
using System.Reflection;

namespace BackupMonitor.Service.Components.Layout;

public partial class MainLayout : LayoutComponentBase, IDisposable
{
    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private SignalRHubService signalRHubService { get; set; } = null!;
    [Inject] private IEncryptionService EncryptionService { get; set; } = null!;
    [Inject] private DebugModeService DebugModeService { get; set; } = null!;
    [Inject] private IConfigurationService ConfigurationService { get; set; } = null!;
    [Inject] private IFtpService FtpService { get; set; } = null!;
    [Inject] private NavigationManager NavManager { get; set; } = null!;
    
    private HubConnectionState signalRState = HubConnectionState.Disconnected;

    private string ClientVersion =>
        MyProc.NormalizeVersionXyz(
            System.Diagnostics.FileVersionInfo
                .GetVersionInfo(Assembly.GetExecutingAssembly().Location)
                .ProductVersion)
        ?? Assembly.GetExecutingAssembly().GetName().Version?.ToString(3) // fallback
        ?? "0.0.0";

    
    protected override void OnInitialized()
    {
        Console.WriteLine($"[DEBUG] OnInitialized Setter SignalRState: {signalRState}");
        NaslovChanged += OnNaslovChangedHandler;

    }

    private void OnNaslovChangedHandler()
    {
        // osveži UI u svakom slučaju
        InvokeAsync(StateHasChanged);
    }
    private void OnSignalRStateChanged()
    {
        InvokeAsync(StateHasChanged); // Ažuriraj UI
    }

    public void Dispose()
    {
        // The event is static, so without this removal it would keep a reference to each disposed
        // layout and keep calling its handler.
        NaslovChanged -= OnNaslovChangedHandler;
    }

    private static event Action? NaslovChanged;

    // Pozovi kad se promeni Naslov
    public static void NotifyNaslovChanged() => NaslovChanged?.Invoke();
}
