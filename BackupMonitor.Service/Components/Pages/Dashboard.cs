/*
 * Renders a dashboard with one card per active configuration, followed by a hub summary card and a
 * list of FTP servers, all inside one wrapping flex container. Each configuration card shows the
 * configuration's fields, a badge for each matching SignalR connection, recent messages from
 * Globalne, a nested BackupConfigCard, and a connect or disconnect button for each connection.
 * OnInitializedAsync subscribes to HubService and Globalne change events and then loads
 * configurations into _konfiguracije. Each event handler re-renders the page, and the
 * configuration event also reloads the list. Dispose removes the same three subscriptions, so
 * neither source keeps calling a component that has been torn down.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Data.Services;
using BackupMonitor.Service;
using BackupMonitor.Service.Components.Pages;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using FluentFTP;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BackupMonitor.Service.Components.Pages;

/// <summary>
/// Only authenticated users reach the page, and the route makes it the site root.
/// </summary>
[Authorize]
[Route("/")]
[InteractiveServerRenderMode]
public class Dashboard : ComponentBase, IDisposable, IAsyncDisposable
{
    [Inject] private IBackupConfigService BackupConfigService { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private NavigationManager NavManager { get; set; } = default!;
    /// <summary>
    /// Provides the Connections list that the cards filter by configuration Id, the StartAsync and
    /// StopAsync calls behind the footer buttons, and the AnyConnectionStateChanged event that
    /// triggers re-renders.
    /// </summary>
    [Inject] private SignalRHubService HubService { get; set; } = default!;
    [Inject] private SignalRHubService signalRHubService { get; set; } = default!;
    [Inject] private IEncryptionService EncryptionService { get; set; } = default!;
    [Inject] private DebugModeService DebugModeService { get; set; } = default!;
    [Inject] private IConfigurationService ConfigurationService { get; set; } = default!;
    [Inject] private IFtpService FtpService { get; set; } = default!;

    /// <summary>
    /// Set from Globalne.FtpServers on every load; the FTP card reads Globalne.FtpServers directly,
    /// not this field.
    /// </summary>
    private List<FtpModel>? _ftpServers;
    /// <summary>
    /// Stays null until LoadConfigurationsAsync finishes, and the render loop treats null as an
    /// empty list, so an early render shows only the hub and FTP cards.
    /// </summary>
    private List<ConfigurationModel>? _konfiguracije;
    private HubConnection? _intHubConnection;
    /// <summary>
    /// Set to the number of configurations with IsActive true on each load; it stays 1 until the
    /// first load finishes.
    /// </summary>
    private int _brojAktivnihConfig = 1;
    /// <summary>
    /// Assigned through the element reference capture on the outer container each time it renders.
    /// </summary>
    private ElementReference _scrollHost;
    private IJSObjectReference? _resizeModule;
    private IJSObjectReference? _resizeHandle;

    /// <summary>
    /// Each integer passed to the builder is a sequence number that Blazor's diff uses to match
    /// output between renders, so every call site keeps a fixed number even inside loops;
    /// renumbering or reusing them changes how updates are matched.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(2, "IxviVex Backup Monitor Service");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\r\n\r\n");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "d-flex flex-wrap gap-3 align-items-stretch mt-4");
        __builder.AddAttribute(6, "style", "overflow-y: auto; overflow-x: hidden; width: 100%; margin-bottom: 0; padding-bottom: .5rem;");
        __builder.AddAttribute(7, "b-z97vci43pg");
        __builder.AddElementReferenceCapture(8, (Microsoft.AspNetCore.Components.ElementReference __value) => { _scrollHost = __value; });
        // Only configurations with IsActive true get a card, and the card order follows the list
        // order.
        foreach (var cfg in _konfiguracije?.Where(k => k.IsActive) ?? Enumerable.Empty<ConfigurationModel>())
        {
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "card shadow card-small-text card-large d-flex flex-column");
            __builder.AddAttribute(11, "style", "width: 450px; min-height: 750px;");
            __builder.AddAttribute(12, "b-z97vci43pg");
            // Keying by Id ties each card's DOM and its nested BackupConfigCard to one
            // configuration when the list is reloaded or reordered; Ids must be unique among
            // active configurations, because duplicate keys make rendering fail.
            __builder.SetKey((object?)cfg.Id);
            __builder.OpenElement(13, "div");
            __builder.AddAttribute(14, "class", "card-header fs-6");
            __builder.AddAttribute(15, "b-z97vci43pg");
            __builder.AddMarkupContent(16, "\r\n                Konfiguracija: ");
            __builder.OpenElement(17, "b");
            __builder.AddAttribute(18, "style", "color:blue;");
            __builder.AddAttribute(19, "b-z97vci43pg");
            // A null Label renders nothing, because the null-conditional chain yields null.
            __builder.AddContent(20, cfg?.Label?.ToString().ToUpperInvariant());
            __builder.CloseElement();
            __builder.AddMarkupContent(21, "\r\n                <br b-z97vci43pg><br b-z97vci43pg>\r\n                ");
            __builder.OpenElement(22, "p");
            __builder.AddAttribute(23, "b-z97vci43pg");
            __builder.AddContent(24, "Client key: ");
            __builder.OpenElement(25, "b");
            __builder.AddAttribute(26, "style", "color:blue;");
            __builder.AddAttribute(27, "b-z97vci43pg");
            // ClientKey is formatted with "D", which gives 32 hex digits in 8-4-4-4-12 hyphenated
            // groups, then uppercased; a null key renders nothing.
            __builder.AddContent(28, cfg?.ClientKey?.ToString("D").ToUpperInvariant());
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(29, "\r\n                ");
            __builder.OpenElement(30, "p");
            __builder.AddAttribute(31, "b-z97vci43pg");
            __builder.AddContent(32, "Aktivna: ");
            // The filter at the top of the loop admits only active configurations, so this branch
            // shows the check mark.
            __builder.AddContent(33, cfg.IsActive ? "✅" : "❌");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(34, "\r\n            ");
            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "card-body flex-grow-1");
            __builder.AddAttribute(37, "b-z97vci43pg");
            __builder.AddMarkupContent(38, "<p b-z97vci43pg>Hotelier client folder:</p>\r\n                ");
            __builder.OpenElement(39, "p");
            __builder.AddAttribute(40, "b-z97vci43pg");
            __builder.OpenElement(41, "b");
            __builder.AddAttribute(42, "style", "color:#27548a;");
            __builder.AddAttribute(43, "b-z97vci43pg");
            __builder.AddContent(44, cfg?.HotelierClientFolder);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(45, "\r\n                ");
            __builder.AddMarkupContent(46, "<p b-z97vci43pg>Baza podataka:</p>\r\n                ");
            __builder.OpenElement(47, "p");
            __builder.AddAttribute(48, "b-z97vci43pg");
            __builder.OpenElement(49, "b");
            __builder.AddAttribute(50, "style", "color:#27548a;");
            __builder.AddAttribute(51, "b-z97vci43pg");
            __builder.AddContent(52, cfg?.HotelierDatabase);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(53, "\r\n                ");
            __builder.AddMarkupContent(54, "<p b-z97vci43pg>Backup folder:</p>\r\n                ");
            __builder.OpenElement(55, "p");
            __builder.AddAttribute(56, "b-z97vci43pg");
            __builder.OpenElement(57, "b");
            __builder.AddAttribute(58, "style", "color:#27548a;");
            __builder.AddAttribute(59, "b-z97vci43pg");
            __builder.AddContent(60, cfg?.BackupFolder);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(61, "\r\n                <hr b-z97vci43pg>");
            // The host folder and port appear only for configurations marked as host, each block
            // followed by its own divider.
            if (cfg.IsHost)
            {
                __builder.AddMarkupContent(62, "<p b-z97vci43pg>Host: ✅</p>\r\n                    ");
                __builder.AddMarkupContent(63, "<p b-z97vci43pg>Hotelier server folder:</p>\r\n                    ");
                __builder.OpenElement(64, "p");
                __builder.AddAttribute(65, "b-z97vci43pg");
                __builder.OpenElement(66, "b");
                __builder.AddAttribute(67, "style", "color:#27548a;");
                __builder.AddAttribute(68, "b-z97vci43pg");
                __builder.AddContent(69, cfg.HotelierServerFolder);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(70, "\r\n                    ");
                __builder.OpenElement(71, "p");
                __builder.AddAttribute(72, "b-z97vci43pg");
                __builder.AddContent(73, "Host port: ");
                __builder.OpenElement(74, "b");
                __builder.AddAttribute(75, "style", "color:#27548a;");
                __builder.AddAttribute(76, "b-z97vci43pg");
                __builder.AddContent(77, cfg.HostPort);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(78, "\r\n                    <hr b-z97vci43pg>");
            }
            // A connection whose Configuration is null never matches, and the matches are copied
            // into a list before the badges are built.
            var conns = HubService.Connections.Where(x => x.Configuration?.Id == cfg.Id).ToList();
            __builder.OpenElement(79, "div");
            __builder.AddAttribute(80, "b-z97vci43pg");
            foreach (var conn in conns)
            {
                __builder.OpenElement(81, "div");
                __builder.AddAttribute(82, "b-z97vci43pg");
                __builder.SetKey((object?)conn);
                // Connected, Disconnected and Reconnecting each get a coloured badge; Connecting
                // matches none of the branches and leaves the keyed div empty.
                if (conn.ConnectionState == HubConnectionState.Connected)
                {
                    __builder.AddMarkupContent(83, "<span class=\"badge bg-success\" style=\"font-size:0.7rem;\" b-z97vci43pg>SignalR: Konektovan</span>");
                }
                else if (conn.ConnectionState == HubConnectionState.Disconnected)
                {
                    __builder.AddMarkupContent(84, "<span class=\"badge bg-danger\" style=\"font-size:0.7rem;\" b-z97vci43pg>SignalR: Diskonektovan</span>");
                }
                else if (conn.ConnectionState == HubConnectionState.Reconnecting)
                {
                    __builder.AddMarkupContent(85, "<span class=\"badge bg-warning\" style=\"font-size:0.7rem;\" b-z97vci43pg>SignalR: Rekonektujem...</span>");
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
            // A null Label is replaced with an empty string, so GetPorukeZa never receives null.
            var poruke = Globalne.GetPorukeZa(cfg.Label ?? string.Empty, 5);
            __builder.OpenElement(86, "div");
            __builder.AddAttribute(87, "class", "mt-2");
            __builder.AddAttribute(88, "b-z97vci43pg");
            __builder.AddMarkupContent(89, "<div class=\"fw-semibold\" style=\"font-size:0.78rem;\" b-z97vci43pg>Poruke:</div>\r\n                    ");
            __builder.OpenElement(90, "div");
            __builder.AddAttribute(91, "role", "listbox");
            __builder.AddAttribute(92, "aria-label", "Poruke");
            // The minimum height reserves six lines at the 1.15 line height plus 0.5rem for the
            // 0.25rem top and bottom padding, so the box keeps its size when there are few
            // messages.
            __builder.AddAttribute(93, "style", "background-color:ivory;font-size:0.78rem;line-height:1.15;border:1px solid #ced4da;\r\n                                border-radius:0.25rem;padding:0.25rem 0.5rem;min-height: calc(1.15em * 6 + 0.5rem);");
            __builder.AddAttribute(94, "b-z97vci43pg");
            // A null or empty result shows the placeholder line instead of an empty box.
            if (poruke != null && poruke.Count > 0)
            {
                foreach (var p in poruke)
                {
                    __builder.OpenElement(95, "div");
                    __builder.AddAttribute(96, "class", "text-muted");
                    // pre-wrap keeps line breaks and spacing inside a message while still wrapping
                    // long lines.
                    __builder.AddAttribute(97, "style", "margin:2px 0; white-space:pre-wrap;");
                    __builder.AddAttribute(98, "b-z97vci43pg");
                    __builder.AddContent(99, p);
                    __builder.CloseElement();
                }
            }
            else
            {
                __builder.AddMarkupContent(100, "<div class=\"text-muted\" style=\"opacity:0.8;\" b-z97vci43pg>Nema poruka.</div>");
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(101, "\r\n\r\n                \r\n                ");
            __builder.OpenElement(102, "div");
            __builder.AddAttribute(103, "class", "mt-3");
            __builder.AddAttribute(104, "b-z97vci43pg");
            // The child card receives this configuration's Id and Label and this page's injected
            // IBackupConfigService instance.
            __builder.OpenComponent<BackupConfigCard>(105);
            __builder.AddComponentParameter(106, "ConfigurationId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(cfg.Id));
            __builder.AddComponentParameter(107, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(cfg.Label));
            __builder.AddComponentParameter(108, "BackupConfigService", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<BackupMonitor.Service.Interfaces.IBackupConfigService>(BackupConfigService));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(109, "\r\n\r\n            ");
            __builder.OpenElement(110, "div");
            __builder.AddAttribute(111, "class", "card-footer text-end");
            __builder.AddAttribute(112, "b-z97vci43pg");
            // The footer runs the same Id filter again and gives each matching connection one
            // button.
            foreach (var conn in HubService.Connections.Where(x => x.Configuration?.Id == cfg.Id).ToList())
            {
                __builder.OpenElement(113, "div");
                __builder.AddAttribute(114, "b-z97vci43pg");
                __builder.SetKey((object?)conn);
                // Only Connected shows the disconnect button; every other state, including
                // Connecting and Reconnecting, shows the connect button, and Konektuj then ignores
                // a connection that is already Connected.
                if (conn.ConnectionState == HubConnectionState.Connected)
                {
                    __builder.OpenElement(115, "button");
                    __builder.AddAttribute(116, "class", "btn btn-danger btn-sm btn-tiny");
                    // The foreach variable is scoped to each iteration, so every lambda captures
                    // its own connection rather than the last one in the loop.
                    __builder.AddAttribute(117, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Diskonektuj(conn)));
                    __builder.AddAttribute(118, "b-z97vci43pg");
                    __builder.AddMarkupContent(119, "\r\n                                Diskonektuj SignalR\r\n                            ");
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(120, "button");
                    __builder.AddAttribute(121, "class", "btn btn-primary btn-sm btn-tiny");
                    __builder.AddAttribute(122, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => Konektuj(conn)));
                    __builder.AddAttribute(123, "b-z97vci43pg");
                    __builder.AddMarkupContent(124, "\r\n                                Konektuj SignalR\r\n                            ");
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
        }
        // The hub and FTP cards are rendered after all configuration cards in the same wrapping
        // container, so they follow the last configuration card.
        __builder.OpenElement(125, "div");
        __builder.AddAttribute(126, "class", "card shadow card-small-text d-flex flex-column");
        __builder.AddAttribute(127, "style", "width: 220px; height: 150px;");
        __builder.AddAttribute(128, "b-z97vci43pg");
        __builder.AddMarkupContent(129, "<div class=\"card-header fs-6\" b-z97vci43pg><b b-z97vci43pg>Hub konfiguracija</b></div>\r\n        ");
        __builder.OpenElement(130, "div");
        __builder.AddAttribute(131, "class", "card-body flex-grow-1");
        __builder.AddAttribute(132, "style", "font-size:0.75rem;");
        __builder.AddAttribute(133, "b-z97vci43pg");
        __builder.OpenElement(134, "p");
        __builder.AddAttribute(135, "b-z97vci43pg");
        __builder.AddContent(136, "Naziv: ");
        __builder.OpenElement(137, "b");
        __builder.AddAttribute(138, "style", "color:#27548a;");
        __builder.AddAttribute(139, "b-z97vci43pg");
        __builder.AddContent(140, Globalne.Hub?.HubName);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(141, "\r\n            ");
        __builder.OpenElement(142, "p");
        __builder.AddAttribute(143, "b-z97vci43pg");
        __builder.AddContent(144, "Adresa: ");
        __builder.OpenElement(145, "b");
        __builder.AddAttribute(146, "style", "color:#27548a;");
        __builder.AddAttribute(147, "b-z97vci43pg");
        __builder.AddContent(148, Globalne.Hub?.HubAddress);
        __builder.CloseElement();
        __builder.CloseElement();
        // A null Hub counts as false, so the port lines appear only when a hub exists and
        // KoristiPort is true.
        if (Globalne.Hub?.KoristiPort ?? false)
        {
            __builder.AddMarkupContent(149, "<p b-z97vci43pg>Koristi port: ✅</p>\r\n                ");
            __builder.OpenElement(150, "p");
            __builder.AddAttribute(151, "b-z97vci43pg");
            __builder.AddContent(152, "Port: ");
            __builder.OpenElement(153, "b");
            __builder.AddAttribute(154, "style", "color:#27548a;");
            __builder.AddAttribute(155, "b-z97vci43pg");
            __builder.AddContent(156, (object?)Globalne.Hub?.HubPort);
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(157, "\r\n\r\n    ");
        __builder.OpenElement(158, "div");
        __builder.AddAttribute(159, "class", "card shadow card-small-text d-flex flex-column");
        __builder.AddAttribute(160, "style", "width: 280px; height: 150px;");
        __builder.AddAttribute(161, "b-z97vci43pg");
        __builder.AddMarkupContent(162, "<div class=\"card-header fs-6\" b-z97vci43pg><b b-z97vci43pg>FTP serveri</b></div>\r\n        ");
        __builder.OpenElement(163, "div");
        __builder.AddAttribute(164, "class", "card-body flex-grow-1");
        __builder.AddAttribute(165, "style", "font-size:0.75rem;");
        __builder.AddAttribute(166, "b-z97vci43pg");
        // Each server is shown as one line in the form "Name (Address)".
        foreach (var x in Globalne.FtpServers)
        {
            __builder.OpenElement(167, "p");
            __builder.AddAttribute(168, "style", "color:#27548a;");
            __builder.AddAttribute(169, "b-z97vci43pg");
            __builder.AddContent(170, x.Name);
            __builder.AddContent(171, " (");
            __builder.AddContent(172, x.Address);
            __builder.AddContent(173, ")");
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// The handlers are subscribed before the first load, so a configuration change that arrives
    /// while loading still triggers another load.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        Globalne.Naslov = $"Bekap Monitor Servis";
        HubService.AnyConnectionStateChanged += OnAnyConnectionStateChanged;
        Globalne.OnConfigurationChanged += OnConfigurationChanged;
        Globalne.OnPorukeChanged += OnPorukeChangedHandler;
        await LoadConfigurationsAsync();
    }

    /// <summary>
    /// The in-memory Globalne.Configurations is preferred, and ConfigurationService is queried only
    /// when it is null; an empty but non-null collection gives an empty dashboard without a query.
    /// </summary>
    private async Task LoadConfigurationsAsync()
    {
        _ftpServers = Globalne.FtpServers;
        // ToList copies Globalne.Configurations, so the render loop enumerates the page's own list
        // rather than the shared collection.
        _konfiguracije = Globalne.Configurations?.ToList() ?? await ConfigurationService.GetConfigurations();
        _brojAktivnihConfig = _konfiguracije.Where(c => c.IsActive == true).Count();

        // InvokeAsync moves StateHasChanged onto the component's dispatcher, because this method
        // also runs from event handlers raised outside the render context.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The connection and state arguments are ignored, and any connection change re-renders the
    /// whole page.
    /// </summary>
    private void OnAnyConnectionStateChanged(SignalRHubService.ClientConnection conn, HubConnectionState st)
    {
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The handler awaits a full reload, which also refreshes the active count and FTP list before
    /// re-rendering.
    /// </summary>
    private async void OnConfigurationChanged()
    {
        await LoadConfigurationsAsync();
    }

    /// <summary>
    /// Re-renders so the message boxes pick up the latest GetPorukeZa results.
    /// </summary>
    private void OnPorukeChangedHandler() => InvokeAsync(StateHasChanged);

    /// <summary>
    /// Does nothing when the connection has no HubConnection; otherwise it waits for StopAsync and
    /// then re-renders.
    /// </summary>
    private async Task Diskonektuj(SignalRHubService.ClientConnection conn)
    {
        if (conn.HubConnection is not null)
        {
            await HubService.StopAsync(conn);
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Starts only connections that have a Configuration and are not already Connected, so a stale
    /// Konektuj button cannot start a connected hub a second time.
    /// </summary>
    private async Task Konektuj(SignalRHubService.ClientConnection conn)
    {
        if (conn.Configuration is not null && conn.ConnectionState != HubConnectionState.Connected)
        {
            await HubService.StartAsync(conn);
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Each unsubscription must mirror one subscription in OnInitializedAsync; a missing one leaves
    /// HubService or Globalne holding and invoking this disposed component.
    /// </summary>
    public void Dispose()
    {
        HubService.AnyConnectionStateChanged -= OnAnyConnectionStateChanged;
        Globalne.OnConfigurationChanged -= OnConfigurationChanged;
        Globalne.OnPorukeChanged -= OnPorukeChangedHandler;
    }

    /// <summary>
    /// Dispose runs first, and then each remaining resource is released in its own try/catch, so a
    /// failing JavaScript call or hub disposal does not stop the later releases.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        Dispose();
        if (_resizeHandle is not null)
        {
            try { await _resizeHandle.InvokeVoidAsync("dispose"); } catch { }
        }
        if (_resizeModule is not null)
        {
            try { await _resizeModule.DisposeAsync(); } catch { }
        }
        if (_intHubConnection is not null)
        {
            try { await _intHubConnection.DisposeAsync(); } catch { }
        }
    }

    /// <summary>
    /// Supplies the InteractiveServer mode for the attribute on the page, so events such as the
    /// button clicks are handled on the server.
    /// </summary>
    private sealed class InteractiveServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => Microsoft.AspNetCore.Components.Web.RenderMode.InteractiveServer;
    }
}
