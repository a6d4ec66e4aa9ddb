/*
 * Renders the backup monitor's settings page. The page shows backup configurations, FTP servers,
 * hub connection settings and database settings, each in its own Bootstrap tab. After the tabs
 * come the modal forms that edit each kind, then two overlays: a delete confirmation and a file
 * and folder picker. All content comes from component fields such as _configurations,
 * Globalne.FtpServers, _hub and _ostalo. Every button calls a handler on the same component; the
 * handler changes those fields and the next render shows the result. Bootstrap opens the tabs and
 * the four modals in the browser, while the two overlays appear only when their flags are set.
 */
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using BackupMonitor.Data.Models;
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;

namespace BackupMonitor.Service.Components.Pages
{
    public partial class ConfigurationsPage : ComponentBase, IDisposable
    {
        /// <summary>
        /// Builds the whole page on every render. Each OpenElement or OpenComponent must be matched
        /// by a CloseElement or CloseComponent in strict nesting order; one missing or misplaced
        /// Close call moves every later element under the wrong parent. The first argument of each
        /// call is a sequence number. The renderer compares these numbers between two renders to
        /// pair old frames with new ones. A number must stay fixed for its place in this method,
        /// and loops reuse the same numbers for every item. The numbers do not have to be
        /// contiguous, so the entries numbered from 2400 and 2420 can sit among lower ones.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Sets the browser title through the PageTitle component. Its child content is a fixed
            // string with no bound values, so the title is the same whatever state the page is in.
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(2, "Backup Monitorr - Podešavanja");
            }
            ));
            __builder.CloseComponent();
            // Markup entries that hold only line breaks and spaces keep the whitespace that stood
            // between elements in the markup. They change no behaviour. Removing them can still
            // change the gap between inline neighbours such as buttons, badges and text.
            __builder.AddMarkupContent(3, "\r\n\r\n");
            // Outer padded container. It closes right after the settings card, so the modals and
            // overlays rendered later in this method sit outside it, directly at page level.
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "left-edge-container py-4");
            __builder.AddAttribute(6, "b-pyne3c7ntj");
            // Shows the error banner while _errorMessage is not null. Only null hides it: an empty
            // string still renders an empty red banner with a close button.
            if (_errorMessage != null)
            {
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "alert alert-danger alert-dismissible fade show");
                __builder.AddAttribute(9, "role", "alert");
                __builder.AddAttribute(10, "b-pyne3c7ntj");
                __builder.AddContent(11, _errorMessage);
                __builder.AddMarkupContent(12, "\r\n            ");
                __builder.OpenElement(13, "button");
                __builder.AddAttribute(14, "type", "button");
                __builder.AddAttribute(15, "class", "btn-close");
                // The close button clears _errorMessage in a lambda. The callback is created with
                // this component as receiver, so the component re-renders after the click and the
                // banner is gone from the next render. The alert-dismissible and fade classes only
                // style the banner. No data-bs-dismiss attribute is set, so hiding depends
                // entirely on this state change.
                __builder.AddAttribute(16, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _errorMessage = null));
                __builder.AddAttribute(17, "aria-label", "Close");
                __builder.AddAttribute(18, "b-pyne3c7ntj");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Success banner with the same rules as the error banner, and independent of it. When
            // both fields are set, both banners show, the error one first.
            if (_successMessage != null)
            {
                __builder.OpenElement(19, "div");
                __builder.AddAttribute(20, "class", "alert alert-success alert-dismissible fade show");
                __builder.AddAttribute(21, "role", "alert");
                __builder.AddAttribute(22, "b-pyne3c7ntj");
                __builder.AddContent(23, _successMessage);
                __builder.AddMarkupContent(24, "\r\n            ");
                __builder.OpenElement(25, "button");
                __builder.AddAttribute(26, "type", "button");
                __builder.AddAttribute(27, "class", "btn-close");
                __builder.AddAttribute(28, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _successMessage = null));
                __builder.AddAttribute(29, "aria-label", "Close");
                __builder.AddAttribute(30, "b-pyne3c7ntj");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // The card that holds the tab strip and the four panes. Bootstrap switches tabs in the
            // browser from data-bs-toggle="tab" and data-bs-target, so the component never learns
            // which tab is open. The tab and pane class attributes are constant strings, so later
            // renders produce identical values. The diff does not rewrite unchanged attributes, so
            // a re-render does not undo the tab the user picked.
            __builder.OpenElement(31, "div");
            __builder.AddAttribute(32, "class", "card shadow-sm");
            __builder.AddAttribute(33, "b-pyne3c7ntj");
            __builder.OpenElement(34, "div");
            __builder.AddAttribute(35, "class", "card-body");
            __builder.AddAttribute(36, "b-pyne3c7ntj");
            // Tab strip. Each button's data-bs-target and aria-controls name a pane id (config,
            // ftp, hub, other), and each pane's aria-labelledby names its button id. Renaming one
            // side without the other breaks the switching or the accessibility link.
            __builder.OpenElement(37, "ul");
            __builder.AddAttribute(38, "class", "nav nav-tabs bkm-tabs mb-4 justify-content-start");
            __builder.AddAttribute(39, "id", "configTabs");
            __builder.AddAttribute(40, "role", "tablist");
            __builder.AddAttribute(41, "b-pyne3c7ntj");
            __builder.OpenElement(42, "li");
            __builder.AddAttribute(43, "class", "nav-item");
            __builder.AddAttribute(44, "role", "presentation");
            __builder.AddAttribute(45, "b-pyne3c7ntj");
            __builder.OpenElement(46, "button");
            // Only this first button starts with "active" and aria-selected true. It matches the
            // first pane, which is the only pane with "show active". To change the tab shown on
            // first load, move both markers together.
            __builder.AddAttribute(47, "class", "nav-link bkm-tab-btn active");
            __builder.AddAttribute(48, "id", "config-tab");
            __builder.AddAttribute(49, "data-bs-toggle", "tab");
            __builder.AddAttribute(50, "data-bs-target", "#config");
            __builder.AddAttribute(51, "type", "button");
            __builder.AddAttribute(52, "role", "tab");
            __builder.AddAttribute(53, "aria-controls", "config");
            __builder.AddAttribute(54, "aria-selected", "true");
            __builder.AddAttribute(55, "b-pyne3c7ntj");
            __builder.AddMarkupContent(56, "<span class=\"bkm-tab-icon bi bi-sliders\" b-pyne3c7ntj></span>\r\n                        ");
            __builder.AddMarkupContent(57, "<span class=\"bkm-tab-text\" b-pyne3c7ntj>Konfiguracije</span>\r\n                        ");
            __builder.OpenElement(58, "span");
            __builder.AddAttribute(59, "class", "bkm-tab-badge");
            __builder.AddAttribute(60, "b-pyne3c7ntj");
            // Tab badge with ConfigCount. It is rendered even when the value is zero.
            __builder.AddContent(61, ConfigCount);
            __builder.CloseElement();
            // The green note appears only when ConfigActiveCount is above zero. With ConfigCount 3
            // and ConfigActiveCount 2 the tab shows "3" and "2 akt."; with 3 and 0 it shows only
            // "3".
            if (ConfigActiveCount > 0)
            {
                __builder.OpenElement(62, "span");
                __builder.AddAttribute(63, "class", "bkm-mini-note text-success");
                __builder.AddAttribute(64, "title", "Aktivnih");
                __builder.AddAttribute(65, "b-pyne3c7ntj");
                __builder.AddContent(66, ConfigActiveCount);
                __builder.AddContent(67, " akt.");
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(68, "\r\n                ");
            __builder.OpenElement(69, "li");
            __builder.AddAttribute(70, "class", "nav-item");
            __builder.AddAttribute(71, "role", "presentation");
            __builder.AddAttribute(72, "b-pyne3c7ntj");
            __builder.OpenElement(73, "button");
            __builder.AddAttribute(74, "class", "nav-link bkm-tab-btn");
            __builder.AddAttribute(75, "id", "ftp-tab");
            __builder.AddAttribute(76, "data-bs-toggle", "tab");
            __builder.AddAttribute(77, "data-bs-target", "#ftp");
            __builder.AddAttribute(78, "type", "button");
            __builder.AddAttribute(79, "role", "tab");
            __builder.AddAttribute(80, "aria-controls", "ftp");
            __builder.AddAttribute(81, "aria-selected", "false");
            __builder.AddAttribute(82, "b-pyne3c7ntj");
            __builder.AddMarkupContent(83, "<span class=\"bkm-tab-icon bi bi-cloud-upload\" b-pyne3c7ntj></span>\r\n                        ");
            __builder.AddMarkupContent(84, "<span class=\"bkm-tab-text\" b-pyne3c7ntj>FTP serveri</span>\r\n                        ");
            __builder.OpenElement(85, "span");
            __builder.AddAttribute(86, "class", "bkm-tab-badge");
            __builder.AddAttribute(87, "b-pyne3c7ntj");
            // FtpCount badge. Unlike the active note on the first tab, it always renders, so an
            // empty list shows 0.
            __builder.AddContent(88, FtpCount);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(89, "\r\n                ");
            __builder.OpenElement(90, "li");
            __builder.AddAttribute(91, "class", "nav-item");
            __builder.AddAttribute(92, "role", "presentation");
            __builder.AddAttribute(93, "b-pyne3c7ntj");
            __builder.OpenElement(94, "button");
            __builder.AddAttribute(95, "class", "nav-link bkm-tab-btn");
            __builder.AddAttribute(96, "id", "hub-tab");
            __builder.AddAttribute(97, "data-bs-toggle", "tab");
            __builder.AddAttribute(98, "data-bs-target", "#hub");
            __builder.AddAttribute(99, "type", "button");
            __builder.AddAttribute(100, "role", "tab");
            __builder.AddAttribute(101, "aria-controls", "hub");
            __builder.AddAttribute(102, "aria-selected", "false");
            __builder.AddAttribute(103, "b-pyne3c7ntj");
            __builder.AddMarkupContent(104, "<span class=\"bkm-tab-icon bi bi-broadcast-pin\" b-pyne3c7ntj></span>\r\n                        ");
            __builder.AddMarkupContent(105, "<span class=\"bkm-tab-text\" b-pyne3c7ntj>Hub</span>\r\n                        ");
            __builder.OpenElement(106, "span");
            // The dot's class is "bkm-status-dot" plus "ok" or "warn", chosen by HubConfigured.
            // The title text switches with it. The style block at the end gives ok a green
            // gradient and warn an amber one.
            __builder.AddAttribute(107, "class", "bkm-status-dot " + (HubConfigured ? "ok" : "warn"));
            __builder.AddAttribute(108, "title", HubConfigured ? "Konfigurisano" : "Nije podešeno");
            __builder.AddAttribute(109, "b-pyne3c7ntj");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(110, "\r\n                ");
            __builder.OpenElement(111, "li");
            __builder.AddAttribute(112, "class", "nav-item");
            __builder.AddAttribute(113, "role", "presentation");
            __builder.AddAttribute(114, "b-pyne3c7ntj");
            __builder.OpenElement(115, "button");
            __builder.AddAttribute(116, "class", "nav-link bkm-tab-btn");
            __builder.AddAttribute(117, "id", "other-tab");
            __builder.AddAttribute(118, "data-bs-toggle", "tab");
            __builder.AddAttribute(119, "data-bs-target", "#other");
            __builder.AddAttribute(120, "type", "button");
            __builder.AddAttribute(121, "role", "tab");
            __builder.AddAttribute(122, "aria-controls", "other");
            __builder.AddAttribute(123, "aria-selected", "false");
            __builder.AddAttribute(124, "b-pyne3c7ntj");
            __builder.AddMarkupContent(125, "<span class=\"bkm-tab-icon bi bi-gear\" b-pyne3c7ntj></span>\r\n                        ");
            __builder.AddMarkupContent(126, "<span class=\"bkm-tab-text\" b-pyne3c7ntj>Baza</span>\r\n                        ");
            __builder.OpenElement(127, "span");
            // Same dot logic for the database tab, driven by OstaloConfigured. That value also
            // drives the dot, chip colour and chip text inside the database card further down, so
            // the tab and the card always agree.
            __builder.AddAttribute(128, "class", "bkm-status-dot " + (OstaloConfigured ? "ok" : "warn"));
            __builder.AddAttribute(129, "title", OstaloConfigured ? "Konfigurisano" : "Nije podešeno");
            __builder.AddAttribute(130, "b-pyne3c7ntj");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(131, "\r\n\r\n            ");
            __builder.OpenElement(132, "div");
            __builder.AddAttribute(133, "class", "tab-content");
            __builder.AddAttribute(134, "id", "configTabsContent");
            __builder.AddAttribute(135, "b-pyne3c7ntj");
            // First pane, visible on first load because it alone has "show active". It holds the
            // configuration list.
            __builder.OpenElement(136, "div");
            __builder.AddAttribute(137, "class", "tab-pane fade show active");
            __builder.AddAttribute(138, "id", "config");
            __builder.AddAttribute(139, "role", "tabpanel");
            __builder.AddAttribute(140, "aria-labelledby", "config-tab");
            __builder.AddAttribute(141, "b-pyne3c7ntj");
            // A null _configurations shows a spinner, so null acts as the "not yet loaded" state.
            // An empty list is a different state and gets the empty-state card below. Code that
            // reloads the list should keep the old list in place unless the spinner is wanted
            // during the reload.
            if (_configurations == null)
            {
                __builder.AddMarkupContent(142, "<div class=\"d-flex justify-content-center py-4\" b-pyne3c7ntj><div class=\"spinner-border text-primary\" role=\"status\" b-pyne3c7ntj><span class=\"visually-hidden\" b-pyne3c7ntj>Učitavanje...</span></div></div>");
            }
            else
            {
                __builder.OpenElement(143, "div");
                __builder.AddAttribute(144, "class", "mb-3 d-flex justify-content-between align-items-center");
                __builder.AddAttribute(145, "style", "max-width: 700px;");
                __builder.AddAttribute(146, "b-pyne3c7ntj");
                __builder.OpenElement(147, "div");
                __builder.AddAttribute(148, "class", "d-flex align-items-center gap-2");
                __builder.AddAttribute(149, "b-pyne3c7ntj");
                // The add button does two things on one click. In the browser, Bootstrap opens
                // #addModal from the data attributes. On the component, StartAdd runs. The modal
                // markup is rendered on every pass, so it already exists when Bootstrap looks for
                // it.
                __builder.OpenElement(150, "button");
                __builder.AddAttribute(151, "class", "btn btn-primary btn-sm");
                __builder.AddAttribute(152, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StartAdd));
                __builder.AddAttribute(153, "data-bs-toggle", "modal");
                __builder.AddAttribute(154, "data-bs-target", "#addModal");
                __builder.AddAttribute(155, "b-pyne3c7ntj");
                __builder.AddMarkupContent(156, "<i class=\"bi bi-plus-circle me-1\" b-pyne3c7ntj></i> DODAJ KONFIGURACIJU\r\n                                ");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(157, "\r\n                            ");
                __builder.OpenElement(158, "div");
                __builder.AddAttribute(159, "class", "text-muted small");
                __builder.AddAttribute(160, "b-pyne3c7ntj");
                __builder.AddMarkupContent(161, "\r\n                                Ukupno: ");
                __builder.OpenElement(162, "b");
                __builder.AddAttribute(163, "b-pyne3c7ntj");
                // The total is taken from the list itself, so inactive configurations are counted
                // too.
                __builder.AddContent(164, _configurations.Count);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                // An empty list shows a dashed empty-state card. Its button opens the same add
                // modal through StartAdd, like the header button.
                if (_configurations.Count == 0)
                {
                    __builder.OpenElement(165, "div");
                    __builder.AddAttribute(166, "class", "empty-config-state border rounded p-4 text-center");
                    __builder.AddAttribute(167, "style", "max-width:700px; background:#fafafa;");
                    __builder.AddAttribute(168, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(169, "<div class=\"mb-2\" style=\"font-size:2.2rem;\" b-pyne3c7ntj>🗂️</div>\r\n                                ");
                    __builder.AddMarkupContent(170, "<h6 class=\"fw-semibold mb-2\" b-pyne3c7ntj>Nema konfiguracija</h6>\r\n                                ");
                    __builder.AddMarkupContent(171, "<p class=\"text-muted small mb-3\" b-pyne3c7ntj>Dodajte prvu konfiguraciju klikom na dugme ispod.</p>\r\n                                ");
                    __builder.OpenElement(172, "button");
                    __builder.AddAttribute(173, "class", "btn btn-outline-primary btn-sm");
                    __builder.AddAttribute(174, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StartAdd));
                    __builder.AddAttribute(175, "data-bs-toggle", "modal");
                    __builder.AddAttribute(176, "data-bs-target", "#addModal");
                    __builder.AddAttribute(177, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(178, "<i class=\"bi bi-plus-circle me-1\" b-pyne3c7ntj></i> Nova konfiguracija\r\n                                ");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(179, "div");
                    __builder.AddAttribute(180, "class", "config-list d-flex flex-column gap-2");
                    __builder.AddAttribute(181, "style", "max-width:700px;");
                    __builder.AddAttribute(182, "b-pyne3c7ntj");
                    // Cards are sorted by Id whatever order the list holds. Ids 5, 1 and 3 render
                    // as 1, 3, 5. The repeated elements carry no key, so the renderer pairs cards
                    // by position. Deleting the second card reuses the old third card's elements
                    // for the new second one. This matters only for state the browser keeps on
                    // those elements, such as focus.
                    foreach (var config in _configurations.OrderBy(c => c.Id))
                    {
                        __builder.OpenElement(183, "div");
                        // Active configurations get "config-card active", which picks up the blue
                        // border and tinted background from the style block. Inactive ones get
                        // "config-card " with a trailing space, which the browser ignores.
                        __builder.AddAttribute(184, "class", "config-card " + (config.IsActive ? "active" : ""));
                        __builder.AddAttribute(185, "b-pyne3c7ntj");
                        __builder.OpenElement(186, "div");
                        __builder.AddAttribute(187, "class", "d-flex justify-content-between align-items-start");
                        __builder.AddAttribute(188, "b-pyne3c7ntj");
                        __builder.OpenElement(189, "div");
                        __builder.AddAttribute(190, "class", "flex-grow-1");
                        __builder.AddAttribute(191, "b-pyne3c7ntj");
                        __builder.OpenElement(192, "div");
                        __builder.AddAttribute(193, "class", "d-flex align-items-center mb-1 flex-wrap");
                        __builder.AddAttribute(194, "b-pyne3c7ntj");
                        __builder.OpenElement(195, "span");
                        __builder.AddAttribute(196, "class", "status-dot " + (config.IsActive ? "active" : ""));
                        __builder.AddAttribute(197, "b-pyne3c7ntj");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(198, "\r\n                                                    ");
                        __builder.OpenElement(199, "span");
                        __builder.AddAttribute(200, "class", "fw-semibold me-2");
                        __builder.AddAttribute(201, "style", "color:var(--pozadina);");
                        __builder.AddAttribute(202, "b-pyne3c7ntj");
                        // A null, empty or whitespace-only Label falls back to a placeholder, so
                        // every card has a visible name.
                        __builder.AddContent(203, !string.IsNullOrWhiteSpace(config.Label) ? config.Label : "(Bez opisa)");
                        __builder.CloseElement();
                        if (config.IsActive)
                        {
                            __builder.AddMarkupContent(204, "<span class=\"badge badge-ak\" b-pyne3c7ntj>Aktivna</span>");
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(205, "\r\n                                                ");
                        __builder.OpenElement(206, "div");
                        __builder.AddAttribute(207, "class", "text-muted path-small d-flex flex-wrap gap-3");
                        __builder.AddAttribute(208, "b-pyne3c7ntj");
                        // Each detail item is drawn only when its value has text. A configuration
                        // with no database, folder, host port or key shows its name line above an
                        // empty detail row.
                        if (!string.IsNullOrWhiteSpace(config.HotelierDatabase))
                        {
                            __builder.OpenElement(209, "span");
                            // The title attribute keeps the full database path for hover. The
                            // visible text is TrimPath's result with a limit of 28, so a long path
                            // does not stretch the card while the whole path stays reachable.
                            __builder.AddAttribute(210, "title", config.HotelierDatabase);
                            __builder.AddAttribute(211, "b-pyne3c7ntj");
                            __builder.AddMarkupContent(212, "<i class=\"bi bi-database me-1\" b-pyne3c7ntj></i>");
                            __builder.AddContent(213, TrimPath(config.HotelierDatabase, 28));
                            __builder.CloseElement();
                        }
                        // The backup folder follows the database path's pattern: full path in the
                        // title, TrimPath with 28 for the visible text, and shown only when it has
                        // text.
                        if (!string.IsNullOrWhiteSpace(config.BackupFolder))
                        {
                            __builder.OpenElement(214, "span");
                            __builder.AddAttribute(215, "title", config.BackupFolder);
                            __builder.AddAttribute(216, "b-pyne3c7ntj");
                            __builder.AddMarkupContent(217, "<i class=\"bi bi-archive me-1\" b-pyne3c7ntj></i>");
                            __builder.AddContent(218, TrimPath(config.BackupFolder, 28));
                            __builder.CloseElement();
                        }
                        // The host port item needs both IsHost and a non-blank HostPort. A port
                        // still stored on a configuration that is no longer marked as host stays
                        // on the object but is not shown.
                        if (config.IsHost && !string.IsNullOrWhiteSpace(config.HostPort))
                        {
                            __builder.OpenElement(219, "span");
                            __builder.AddAttribute(220, "title", "Host Port");
                            __builder.AddAttribute(221, "b-pyne3c7ntj");
                            __builder.AddMarkupContent(222, "<i class=\"bi bi-hdd-network me-1\" b-pyne3c7ntj></i>");
                            __builder.AddContent(223, config.HostPort);
                            __builder.CloseElement();
                        }
                        // The key item is shown only when ClientKey has a value. The title
                        // attribute carries the full key, so hovering shows all of it.
                        if (config.ClientKey.HasValue)
                        {
                            __builder.OpenElement(224, "span");
                            __builder.AddAttribute(225, "title", config.ClientKey);
                            __builder.AddAttribute(226, "b-pyne3c7ntj");
                            __builder.AddMarkupContent(227, "<i class=\"bi bi-key me-1\" b-pyne3c7ntj></i>");
                            // Shows the first eight characters of the key's text in upper case.
                            // Substring(0, 8) throws if that text is shorter than eight
                            // characters. A Guid in its default 36-character format always has
                            // enough: a key whose text starts "3f2a9c1e-" shows "3F2A9C1E".
                            __builder.AddContent(228, config.ClientKey.ToString().Substring(0,8).ToUpper());
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(229, "\r\n                                            ");
                        __builder.OpenElement(230, "div");
                        __builder.AddAttribute(231, "class", "cfg-actions ms-2 d-flex align-items-start gap-1");
                        __builder.AddAttribute(232, "b-pyne3c7ntj");
                        __builder.OpenElement(233, "button");
                        __builder.AddAttribute(234, "class", "btn btn-sm btn-outline-primary");
                        __builder.AddAttribute(235, "title", "Izmeni");
                        // The lambda captures this iteration's config. A foreach variable is a new
                        // variable on each pass, so each edit button passes its own card's
                        // configuration to StartEdit. Bootstrap opens #editModal from the data
                        // attributes on the same click.
                        __builder.AddAttribute(236, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => StartEdit(config)));
                        __builder.AddAttribute(237, "data-bs-toggle", "modal");
                        __builder.AddAttribute(238, "data-bs-target", "#editModal");
                        __builder.AddAttribute(239, "b-pyne3c7ntj");
                        __builder.AddMarkupContent(240, "<i class=\"bi bi-pencil-square\" b-pyne3c7ntj></i>");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(241, "\r\n                                                ");
                        __builder.OpenElement(242, "button");
                        __builder.AddAttribute(243, "class", "btn btn-sm btn-outline-danger");
                        // The configuration with Id 1 is protected here: its tooltip changes and
                        // the delete button is disabled. A disabled button fires no click in the
                        // browser, so a normal click does not reach AskDeleteConfig for that card,
                        // although the handler is still attached.
                        __builder.AddAttribute(244, "title", config.Id == 1 ? "Ova konfiguracija je zaštićena" : "Obriši");
                        __builder.AddAttribute(245, "disabled", config.Id == 1);
                        // AskDeleteConfig opens no Bootstrap modal, so this button has no data-bs
                        // attributes. The confirmation dialog further down appears only through
                        // _showDeleteConfigConfirm.
                        __builder.AddAttribute(246, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => AskDeleteConfig(config)));
                        __builder.AddAttribute(247, "b-pyne3c7ntj");
                        __builder.AddMarkupContent(248, "<i class=\"bi bi-trash\" b-pyne3c7ntj></i>");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(249, "\r\n\r\n                \r\n                ");
            // FTP pane. Its list comes from Globalne.FtpServers rather than from a list field of
            // this component.
            __builder.OpenElement(250, "div");
            __builder.AddAttribute(251, "class", "tab-pane fade");
            __builder.AddAttribute(252, "id", "ftp");
            __builder.AddAttribute(253, "role", "tabpanel");
            __builder.AddAttribute(254, "aria-labelledby", "ftp-tab");
            __builder.AddAttribute(255, "b-pyne3c7ntj");
            __builder.OpenElement(256, "div");
            __builder.AddAttribute(257, "class", "mb-3 d-flex justify-content-between align-items-center");
            __builder.AddAttribute(258, "style", "max-width:700px;");
            __builder.AddAttribute(259, "b-pyne3c7ntj");
            __builder.OpenElement(260, "button");
            __builder.AddAttribute(261, "class", "btn btn-primary btn-sm");
            // StartAddFtp runs on the component while Bootstrap opens #ftpModal. That single modal
            // serves for both adding and editing, and _editFtp.Id tells the two apart.
            __builder.AddAttribute(262, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StartAddFtp));
            __builder.AddAttribute(263, "data-bs-toggle", "modal");
            __builder.AddAttribute(264, "data-bs-target", "#ftpModal");
            __builder.AddAttribute(265, "b-pyne3c7ntj");
            __builder.AddMarkupContent(266, "<i class=\"bi bi-plus-circle me-1\" b-pyne3c7ntj></i> DODAJ SERVER\r\n                        ");
            __builder.CloseElement();
            __builder.AddMarkupContent(267, "\r\n                        ");
            __builder.OpenElement(268, "div");
            __builder.AddAttribute(269, "class", "text-muted small");
            __builder.AddAttribute(270, "b-pyne3c7ntj");
            __builder.AddMarkupContent(271, "\r\n                            Ukupno: ");
            __builder.OpenElement(272, "b");
            __builder.AddAttribute(273, "b-pyne3c7ntj");
            // Null-safe count: a null FtpServers shows 0 instead of throwing.
            __builder.AddContent(274, Globalne.FtpServers?.Count ?? 0);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // A null collection and an empty one both show the empty state. So the else branch can
            // enumerate FtpServers without its own null check.
            if (Globalne.FtpServers == null || Globalne.FtpServers.Count == 0)
            {
                __builder.OpenElement(275, "div");
                __builder.AddAttribute(276, "class", "empty-config-state border rounded p-4 text-center");
                __builder.AddAttribute(277, "style", "max-width:700px; background:#fafafa;");
                __builder.AddAttribute(278, "b-pyne3c7ntj");
                __builder.AddMarkupContent(279, "<div class=\"mb-2\" style=\"font-size:2.2rem;\" b-pyne3c7ntj>🖥️</div>\r\n                            ");
                __builder.AddMarkupContent(280, "<h6 class=\"fw-semibold mb-2\" b-pyne3c7ntj>Nema FTP servera</h6>\r\n                            ");
                __builder.AddMarkupContent(281, "<p class=\"text-muted small mb-3\" b-pyne3c7ntj>Dodajte prvi FTP server za upload bekapa.</p>\r\n                            ");
                __builder.OpenElement(282, "button");
                __builder.AddAttribute(283, "class", "btn btn-outline-primary btn-sm");
                __builder.AddAttribute(284, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StartAddFtp));
                __builder.AddAttribute(285, "data-bs-toggle", "modal");
                __builder.AddAttribute(286, "data-bs-target", "#ftpModal");
                __builder.AddAttribute(287, "b-pyne3c7ntj");
                __builder.AddMarkupContent(288, "<i class=\"bi bi-plus-circle me-1\" b-pyne3c7ntj></i> Novi FTP server\r\n                            ");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(289, "div");
                __builder.AddAttribute(290, "class", "ftp-list d-flex flex-column gap-2");
                __builder.AddAttribute(291, "style", "max-width:700px;");
                __builder.AddAttribute(292, "b-pyne3c7ntj");
                // Servers are sorted by Name with the default string comparer, which puts a null
                // Name before any text. Names "Backup2", null and "Arhiva" render as null (shown
                // with the placeholder), then "Arhiva", then "Backup2". The repeated cards carry
                // no key, so they are paired by position between renders.
                foreach (var server in Globalne.FtpServers.OrderBy(s => s.Name))
                {
                    __builder.OpenElement(293, "div");
                    __builder.AddAttribute(294, "class", "config-card ftp-card");
                    __builder.AddAttribute(295, "b-pyne3c7ntj");
                    __builder.OpenElement(296, "div");
                    __builder.AddAttribute(297, "class", "d-flex justify-content-between align-items-start");
                    __builder.AddAttribute(298, "b-pyne3c7ntj");
                    __builder.OpenElement(299, "div");
                    __builder.AddAttribute(300, "class", "flex-grow-1");
                    __builder.AddAttribute(301, "b-pyne3c7ntj");
                    __builder.OpenElement(302, "div");
                    __builder.AddAttribute(303, "class", "d-flex align-items-center mb-1 flex-wrap");
                    __builder.AddAttribute(304, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(305, "<span class=\"status-dot ftp\" b-pyne3c7ntj></span>\r\n                                                ");
                    __builder.OpenElement(306, "span");
                    __builder.AddAttribute(307, "class", "fw-semibold me-2");
                    __builder.AddAttribute(308, "style", "color:var(--pozadina);");
                    __builder.AddAttribute(309, "b-pyne3c7ntj");
                    __builder.AddContent(310, !string.IsNullOrWhiteSpace(server.Name) ? server.Name : "(Bez naziva)");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(311, "\r\n                                                ");
                    __builder.OpenElement(312, "span");
                    // The badge's class and text both come from helpers fed with the Encryption
                    // text. The style block defines only badge-ftp-none, badge-ftp-implicit,
                    // badge-ftp-explicit and badge-ftp-sftp. Any other class returned by
                    // GetEncBadgeClass gets no colour from this page.
                    __builder.AddAttribute(313, "class", "badge " + (GetEncBadgeClass(server.Encryption)) + " me-1");
                    __builder.AddAttribute(314, "b-pyne3c7ntj");
                    __builder.AddContent(315, GetEncryptionLabel(server.Encryption));
                    __builder.CloseElement();
                    // This badge mirrors EnableDelete. The list card has no delete button;
                    // deleting a server is reachable only from the FTP modal, and only while this
                    // flag is on.
                    if (server.EnableDelete)
                    {
                        __builder.AddMarkupContent(316, "<span class=\"badge bg-light text-dark border small\" b-pyne3c7ntj>brisanje dozvoljeno</span>");
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(317, "\r\n                                            ");
                    __builder.OpenElement(318, "div");
                    __builder.AddAttribute(319, "class", "text-muted path-small d-flex flex-wrap gap-3");
                    __builder.AddAttribute(320, "b-pyne3c7ntj");
                    __builder.OpenElement(321, "span");
                    __builder.AddAttribute(322, "title", "Adresa");
                    __builder.AddAttribute(323, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(324, "<i class=\"bi bi-globe me-1\" b-pyne3c7ntj></i>");
                    // Address and port are printed as three pieces with a colon between: Address,
                    // then ":", then Port, so port 990 shows after the address as ":990". A null
                    // Address still prints the colon and the port.
                    __builder.AddContent(325, server.Address);
                    __builder.AddContent(326, ":");
                    __builder.AddContent(327, server.Port);
                    __builder.CloseElement();
                    // The user name item is drawn only when Username has text. The address item
                    // above is always drawn.
                    if (!string.IsNullOrWhiteSpace(server.Username))
                    {
                        __builder.OpenElement(328, "span");
                        __builder.AddAttribute(329, "title", "Korisnik");
                        __builder.AddAttribute(330, "b-pyne3c7ntj");
                        __builder.AddMarkupContent(331, "<i class=\"bi bi-person-badge me-1\" b-pyne3c7ntj></i>");
                        __builder.AddContent(332, server.Username);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(333, "\r\n                                        ");
                    __builder.OpenElement(334, "div");
                    __builder.AddAttribute(335, "class", "cfg-actions ms-2 d-flex align-items-start gap-1");
                    __builder.AddAttribute(336, "b-pyne3c7ntj");
                    __builder.OpenElement(337, "button");
                    __builder.AddAttribute(338, "class", "btn btn-sm btn-outline-primary");
                    __builder.AddAttribute(339, "title", "Izmeni");
                    // As in the configuration list, the lambda captures this iteration's server
                    // and passes it to StartEditFtp. The same #ftpModal used for adding opens; the
                    // modal's title and fields switch to edit mode when _editFtp.Id is not 0.
                    __builder.AddAttribute(340, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => StartEditFtp(server)));
                    __builder.AddAttribute(341, "data-bs-toggle", "modal");
                    __builder.AddAttribute(342, "data-bs-target", "#ftpModal");
                    __builder.AddAttribute(343, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(344, "<i class=\"bi bi-pencil-square\" b-pyne3c7ntj></i>");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(345, "\r\n\r\n                \r\n                ");
            __builder.OpenElement(346, "div");
            __builder.AddAttribute(347, "class", "tab-pane fade");
            __builder.AddAttribute(348, "id", "hub");
            __builder.AddAttribute(349, "role", "tabpanel");
            __builder.AddAttribute(350, "aria-labelledby", "hub-tab");
            __builder.AddAttribute(351, "b-pyne3c7ntj");
            __builder.OpenElement(352, "div");
            __builder.AddAttribute(353, "style", "max-width:720px;");
            __builder.AddAttribute(354, "b-pyne3c7ntj");
            // A null _hub shows an empty state whose button calls StartEditHub and opens
            // #hubModal. Unlike the configuration pane, null here shows no spinner, only the
            // prompt to configure.
            if (_hub == null)
            {
                __builder.OpenElement(355, "div");
                __builder.AddAttribute(356, "class", "empty-config-state border rounded p-4 text-center bg-white");
                __builder.AddAttribute(357, "b-pyne3c7ntj");
                __builder.AddMarkupContent(358, "<div class=\"mb-2\" style=\"font-size:2.2rem;\" b-pyne3c7ntj>🛰️</div>\r\n                                ");
                __builder.AddMarkupContent(359, "<h6 class=\"fw-semibold mb-2\" b-pyne3c7ntj>Nema HUB podešavanja</h6>\r\n                                ");
                __builder.AddMarkupContent(360, "<p class=\"text-muted small mb-3\" b-pyne3c7ntj>Postavite HUB parametre da bi klijent mogao da komunicira.</p>\r\n                                ");
                __builder.OpenElement(361, "button");
                __builder.AddAttribute(362, "class", "btn btn-outline-primary btn-sm");
                __builder.AddAttribute(363, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StartEditHub));
                __builder.AddAttribute(364, "data-bs-toggle", "modal");
                __builder.AddAttribute(365, "data-bs-target", "#hubModal");
                __builder.AddAttribute(366, "b-pyne3c7ntj");
                __builder.AddMarkupContent(367, "<i class=\"bi bi-pencil-square me-1\" b-pyne3c7ntj></i>Podesi sada\r\n                                ");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(368, "div");
                __builder.AddAttribute(369, "class", "hub-card p-3 rounded border position-relative");
                __builder.AddAttribute(370, "b-pyne3c7ntj");
                __builder.OpenElement(371, "div");
                __builder.AddAttribute(372, "class", "d-flex justify-content-between align-items-start flex-wrap gap-2");
                __builder.AddAttribute(373, "b-pyne3c7ntj");
                __builder.OpenElement(374, "div");
                __builder.AddAttribute(375, "class", "d-flex align-items-center flex-wrap gap-2");
                __builder.AddAttribute(376, "b-pyne3c7ntj");
                __builder.OpenElement(377, "span");
                // The dot's class is "status-dot active hub" when HubAddress has text, and
                // "status-dot  hub" otherwise. The style block colours ".hub-card
                // .status-dot.hub.active" green and plain ".hub" grey.
                __builder.AddAttribute(378, "class", "status-dot " + (string.IsNullOrWhiteSpace(_hub.HubAddress) ? "" : "active") + " hub");
                __builder.AddAttribute(379, "b-pyne3c7ntj");
                __builder.CloseElement();
                __builder.AddMarkupContent(380, "\r\n                                        ");
                __builder.OpenElement(381, "span");
                __builder.AddAttribute(382, "class", "fw-semibold");
                __builder.AddAttribute(383, "style", "color:var(--pozadina);");
                __builder.AddAttribute(384, "b-pyne3c7ntj");
                // HubName falls back to the placeholder only when it is null. An empty or
                // whitespace-only name renders as blank text, unlike the configuration and FTP
                // cards, which test for whitespace.
                __builder.AddContent(385, _hub.HubName ?? "(Bez naziva)");
                __builder.CloseElement();
                __builder.AddMarkupContent(386, "\r\n                                        ");
                __builder.OpenElement(387, "span");
                // The chip's colour uses the whitespace test, but its text falls back only on
                // null. So an address of spaces gives a warning-coloured chip that contains the
                // blank text.
                __builder.AddAttribute(388, "class", "chip " + (string.IsNullOrWhiteSpace(_hub.HubAddress) ? "chip-warn" : "chip-ok"));
                __builder.AddAttribute(389, "b-pyne3c7ntj");
                __builder.AddMarkupContent(390, "<i class=\"bi bi-globe-americas me-1\" b-pyne3c7ntj></i>");
                __builder.AddContent(391, _hub.HubAddress ?? "nedefinisano");
                __builder.CloseElement();
                // The port chip needs KoristiPort and a HubPort above zero. With KoristiPort true
                // and HubPort 0 there is no chip, while the detail grid below still shows a Port
                // field with 0.
                if (_hub.KoristiPort && _hub.HubPort > 0)
                {
                    __builder.OpenElement(392, "span");
                    __builder.AddAttribute(393, "class", "chip chip-port");
                    __builder.AddAttribute(394, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(395, "<i class=\"bi bi-plug-fill me-1\" b-pyne3c7ntj></i>");
                    __builder.AddContent(396, _hub.HubPort);
                    __builder.CloseElement();
                }
                __builder.OpenElement(397, "span");
                __builder.AddAttribute(398, "class", "chip chip-retry");
                __builder.AddAttribute(399, "title", "Auto reconnect (sek)");
                __builder.AddAttribute(400, "b-pyne3c7ntj");
                __builder.AddMarkupContent(401, "<i class=\"bi bi-arrow-repeat me-1\" b-pyne3c7ntj></i>");
                // AutoReconnectDelay is printed as stored, followed by " s". This markup applies
                // no range check, so 0 or a negative number shows as it is.
                __builder.AddContent(402, _hub.AutoReconnectDelay);
                __builder.AddMarkupContent(403, " s\r\n                                        ");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(404, "\r\n                                    ");
                __builder.OpenElement(405, "div");
                __builder.AddAttribute(406, "class", "d-flex gap-2");
                __builder.AddAttribute(407, "b-pyne3c7ntj");
                // The edit button opens #hubModal and calls StartEditHub, the same pair the empty
                // state uses. Both entry points reach the form the same way.
                __builder.OpenElement(408, "button");
                __builder.AddAttribute(409, "class", "btn btn-sm btn-outline-primary");
                __builder.AddAttribute(410, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StartEditHub));
                __builder.AddAttribute(411, "data-bs-toggle", "modal");
                __builder.AddAttribute(412, "data-bs-target", "#hubModal");
                __builder.AddAttribute(413, "title", "Izmeni");
                __builder.AddAttribute(414, "b-pyne3c7ntj");
                __builder.AddMarkupContent(415, "<i class=\"bi bi-pencil-square\" b-pyne3c7ntj></i>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(416, "\r\n\r\n                                <hr class=\"my-3\" b-pyne3c7ntj>\r\n\r\n                                ");
                __builder.OpenElement(417, "div");
                __builder.AddAttribute(418, "class", "row g-2 small hub-grid");
                __builder.AddAttribute(419, "b-pyne3c7ntj");
                __builder.OpenElement(420, "div");
                __builder.AddAttribute(421, "class", "col-12 col-md-6");
                __builder.AddAttribute(422, "b-pyne3c7ntj");
                __builder.OpenElement(423, "div");
                __builder.AddAttribute(424, "class", "hub-field");
                __builder.AddAttribute(425, "b-pyne3c7ntj");
                __builder.AddMarkupContent(426, "<label class=\"text-muted\" b-pyne3c7ntj>Naziv</label>\r\n                                            ");
                __builder.OpenElement(427, "div");
                __builder.AddAttribute(428, "class", "value");
                __builder.AddAttribute(429, "b-pyne3c7ntj");
                __builder.AddContent(430, _hub.HubName ?? "—");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(431, "\r\n                                    ");
                __builder.OpenElement(432, "div");
                __builder.AddAttribute(433, "class", "col-12 col-md-6");
                __builder.AddAttribute(434, "b-pyne3c7ntj");
                __builder.OpenElement(435, "div");
                __builder.AddAttribute(436, "class", "hub-field");
                __builder.AddAttribute(437, "b-pyne3c7ntj");
                __builder.AddMarkupContent(438, "<label class=\"text-muted\" b-pyne3c7ntj>Adresa</label>\r\n                                            ");
                __builder.OpenElement(439, "div");
                __builder.AddAttribute(440, "class", "value");
                __builder.AddAttribute(441, "b-pyne3c7ntj");
                __builder.AddContent(442, _hub.HubAddress ?? "—");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                // The Port field appears whenever KoristiPort is set. The value is clamped so that
                // zero or negative ports show as 0: -1 shows 0 and 8080 shows 8080.
                if (_hub.KoristiPort)
                {
                    __builder.OpenElement(443, "div");
                    __builder.AddAttribute(444, "class", "col-6 col-md-4 col-lg-3");
                    __builder.AddAttribute(445, "b-pyne3c7ntj");
                    __builder.OpenElement(446, "div");
                    __builder.AddAttribute(447, "class", "hub-field");
                    __builder.AddAttribute(448, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(449, "<label class=\"text-muted\" b-pyne3c7ntj>Port</label>\r\n                                                ");
                    __builder.OpenElement(450, "div");
                    __builder.AddAttribute(451, "class", "value d-flex align-items-center gap-1");
                    __builder.AddAttribute(452, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(453, "<i class=\"bi bi-check-circle-fill text-success\" title=\"Port omogućen\" b-pyne3c7ntj></i>\r\n                                                    ");
                    __builder.AddContent(454, _hub.HubPort>0?_hub.HubPort:0);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.OpenElement(455, "div");
                __builder.AddAttribute(456, "class", "col-6 col-md-3");
                __builder.AddAttribute(457, "b-pyne3c7ntj");
                __builder.OpenElement(458, "div");
                __builder.AddAttribute(459, "class", "hub-field");
                __builder.AddAttribute(460, "b-pyne3c7ntj");
                __builder.AddMarkupContent(461, "<label class=\"text-muted\" b-pyne3c7ntj>Reconnect (s)</label>\r\n                                            ");
                __builder.OpenElement(462, "div");
                __builder.AddAttribute(463, "class", "value");
                __builder.AddAttribute(464, "b-pyne3c7ntj");
                __builder.AddContent(465, _hub.AutoReconnectDelay);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(466, "\r\n                                    ");
                __builder.OpenElement(467, "div");
                __builder.AddAttribute(468, "class", "col-12 col-md-6");
                __builder.AddAttribute(469, "b-pyne3c7ntj");
                __builder.OpenElement(470, "div");
                __builder.AddAttribute(471, "class", "hub-field");
                __builder.AddAttribute(472, "b-pyne3c7ntj");
                __builder.AddMarkupContent(473, "<label class=\"text-muted\" b-pyne3c7ntj>URL</label>\r\n                                            ");
                __builder.OpenElement(474, "div");
                __builder.AddAttribute(475, "class", "value");
                __builder.AddAttribute(476, "b-pyne3c7ntj");
                // HubUrl is read from a component property. When it is blank a dash is shown. The
                // same blank test disables the Ping button below, so a ping can only start with a
                // non-blank URL.
                if (!string.IsNullOrWhiteSpace(HubUrl))
                {
                    __builder.OpenElement(477, "code");
                    __builder.AddAttribute(478, "class", "small");
                    __builder.AddAttribute(479, "b-pyne3c7ntj");
                    __builder.AddContent(480, HubUrl);
                    __builder.CloseElement();
                }
                else
                {
                    __builder.AddMarkupContent(481, "<span class=\"text-muted\" b-pyne3c7ntj>—</span>");
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(482, "\r\n\r\n                                ");
                __builder.OpenElement(483, "div");
                __builder.AddAttribute(484, "class", "mt-2 d-flex flex-wrap align-items-center gap-2");
                __builder.AddAttribute(485, "b-pyne3c7ntj");
                __builder.OpenElement(486, "button");
                __builder.AddAttribute(487, "class", "btn btn-sm btn-outline-secondary");
                // PingHubAsync is an async handler. ComponentBase re-renders once when the handler
                // first yields and again when its task completes. If the handler sets
                // _hubPingInProgress before its first await, the spinner shows while the ping
                // runs, and the result shows after it completes.
                __builder.AddAttribute(488, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, PingHubAsync));
                // The button is disabled while _hubPingInProgress is true or HubUrl is blank. This
                // stops a second ping starting from this button while one is running.
                __builder.AddAttribute(489, "disabled", _hubPingInProgress || string.IsNullOrWhiteSpace(HubUrl));
                __builder.AddAttribute(490, "title", "Ping HUB");
                __builder.AddAttribute(491, "b-pyne3c7ntj");
                // The same flag switches the button's content between a spinner with text and the
                // idle icon.
                if (_hubPingInProgress)
                {
                    __builder.AddMarkupContent(492, "<span class=\"spinner-border spinner-border-sm me-1\" b-pyne3c7ntj></span>\r\n                                            ");
                    __builder.AddMarkupContent(493, "<span b-pyne3c7ntj>Ping...</span>");
                }
                else
                {
                    __builder.AddMarkupContent(494, "<i class=\"bi bi-wifi me-1\" b-pyne3c7ntj>Ping</i>");
                }
                __builder.CloseElement();
                // _hubPingResult.Ok is nullable. Null means there is nothing to show, so the span
                // is left out. True shows the latency: LatencyMs 42 gives "OK (42 ms)". False
                // shows the Error text after a fixed prefix.
                if (_hubPingResult.Ok.HasValue)
                {
                    __builder.OpenElement(495, "span");
                    __builder.AddAttribute(496, "class", "small " + (_hubPingResult.Ok.Value ? "text-success" : "text-danger"));
                    __builder.AddAttribute(497, "b-pyne3c7ntj");
                    __builder.AddContent(498, _hubPingResult.Ok.Value
                                            ? $"OK ({_hubPingResult.LatencyMs} ms)"
                                            : "Greška: " + _hubPingResult.Error);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(499, "\r\n\r\n                \r\n                ");
            __builder.OpenElement(500, "div");
            __builder.AddAttribute(501, "class", "tab-pane fade");
            __builder.AddAttribute(502, "id", "other");
            __builder.AddAttribute(503, "role", "tabpanel");
            __builder.AddAttribute(504, "aria-labelledby", "other-tab");
            __builder.AddAttribute(505, "b-pyne3c7ntj");
            __builder.OpenElement(506, "div");
            __builder.AddAttribute(507, "style", "max-width:720px;");
            __builder.AddAttribute(508, "b-pyne3c7ntj");
            // A null _ostalo shows an empty state whose button calls StartEditOstalo and opens
            // #ostaloModal, the same pair the card's edit button uses.
            if (_ostalo == null)
            {
                __builder.OpenElement(509, "div");
                __builder.AddAttribute(510, "class", "empty-config-state border rounded p-4 text-center bg-white");
                __builder.AddAttribute(511, "b-pyne3c7ntj");
                __builder.AddMarkupContent(512, "<div class=\"mb-2\" style=\"font-size:2.2rem;\" b-pyne3c7ntj>⚙️</div>\r\n                                ");
                __builder.AddMarkupContent(513, "<h6 class=\"fw-semibold mb-2\" b-pyne3c7ntj>Nema podešavanja za bazu podataka</h6>\r\n                                ");
                __builder.AddMarkupContent(514, "<p class=\"text-muted small mb-3\" b-pyne3c7ntj>Podesite parametre baze i ostale opcije.</p>\r\n                                ");
                __builder.OpenElement(515, "button");
                __builder.AddAttribute(516, "class", "btn btn-outline-primary btn-sm");
                __builder.AddAttribute(517, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StartEditOstalo));
                __builder.AddAttribute(518, "data-bs-toggle", "modal");
                __builder.AddAttribute(519, "data-bs-target", "#ostaloModal");
                __builder.AddAttribute(520, "b-pyne3c7ntj");
                __builder.AddMarkupContent(521, "<i class=\"bi bi-pencil-square me-1\" b-pyne3c7ntj></i>Podesi sada\r\n                                ");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(522, "div");
                __builder.AddAttribute(523, "class", "ostalo-card hub-card p-3 rounded border position-relative");
                __builder.AddAttribute(524, "b-pyne3c7ntj");
                __builder.OpenElement(525, "div");
                __builder.AddAttribute(526, "class", "d-flex justify-content-between align-items-start flex-wrap gap-2");
                __builder.AddAttribute(527, "b-pyne3c7ntj");
                __builder.OpenElement(528, "div");
                __builder.AddAttribute(529, "class", "d-flex align-items-center flex-wrap gap-2");
                __builder.AddAttribute(530, "b-pyne3c7ntj");
                __builder.OpenElement(531, "span");
                // The card is drawn whenever _ostalo is not null, even when OstaloConfigured is
                // false. In that case the dot is grey, the chip is amber and the chip text says
                // "nedefinisano". OstaloConfigured drives all three together, along with the tab's
                // dot.
                __builder.AddAttribute(532, "class", "status-dot " + (OstaloConfigured ? "active" : ""));
                __builder.AddAttribute(533, "b-pyne3c7ntj");
                __builder.CloseElement();
                __builder.AddMarkupContent(534, "\r\n                                        ");
                __builder.AddMarkupContent(535, "<span class=\"fw-semibold\" style=\"color:var(--pozadina);\" b-pyne3c7ntj>Podešavanje za bazu podataka</span>\r\n                                        ");
                __builder.OpenElement(536, "span");
                __builder.AddAttribute(537, "class", "chip " + (OstaloConfigured ? "chip-ok" : "chip-warn"));
                __builder.AddAttribute(538, "b-pyne3c7ntj");
                __builder.AddMarkupContent(539, "<i class=\"bi bi-gear me-1\" b-pyne3c7ntj></i>");
                __builder.AddContent(540, OstaloConfigured ? "podešeno" : "nedefinisano");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(541, "\r\n                                    ");
                __builder.OpenElement(542, "div");
                __builder.AddAttribute(543, "class", "d-flex gap-2");
                __builder.AddAttribute(544, "b-pyne3c7ntj");
                __builder.OpenElement(545, "button");
                __builder.AddAttribute(546, "class", "btn btn-sm btn-outline-primary");
                __builder.AddAttribute(547, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StartEditOstalo));
                __builder.AddAttribute(548, "data-bs-toggle", "modal");
                __builder.AddAttribute(549, "data-bs-target", "#ostaloModal");
                __builder.AddAttribute(550, "title", "Izmeni");
                __builder.AddAttribute(551, "b-pyne3c7ntj");
                __builder.AddMarkupContent(552, "<i class=\"bi bi-pencil-square\" b-pyne3c7ntj></i>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(553, "\r\n\r\n                                <hr class=\"my-3\" b-pyne3c7ntj>\r\n\r\n                                ");
                __builder.OpenElement(554, "div");
                __builder.AddAttribute(555, "class", "row g-2 small");
                __builder.AddAttribute(556, "b-pyne3c7ntj");
                __builder.OpenElement(557, "div");
                __builder.AddAttribute(558, "class", "col-12 col-sm-6 col-lg-4");
                __builder.AddAttribute(559, "b-pyne3c7ntj");
                __builder.OpenElement(560, "div");
                __builder.AddAttribute(561, "class", "hub-field");
                __builder.AddAttribute(562, "b-pyne3c7ntj");
                __builder.AddMarkupContent(563, "<label class=\"text-muted\" b-pyne3c7ntj>Korisnik</label>\r\n                                            ");
                __builder.OpenElement(564, "div");
                __builder.AddAttribute(565, "class", "value d-flex align-items-center gap-2");
                __builder.AddAttribute(566, "b-pyne3c7ntj");
                __builder.OpenElement(567, "code");
                __builder.AddAttribute(568, "class", "small");
                __builder.AddAttribute(569, "b-pyne3c7ntj");
                // The user name falls back to a dash only when it is null. An empty string renders
                // an empty code element.
                __builder.AddContent(570, _ostalo.DatabaseUsername ?? "—");
                __builder.CloseElement();
                // Copies the user name to the clipboard (CopyDbUsername); a check mark shows for a moment after.
                __builder.OpenElement(2420, "button");
                __builder.AddAttribute(2421, "class", "btn btn-sm btn-outline-secondary py-0");
                __builder.AddAttribute(2422, "title", "Kopiraj");
                __builder.AddAttribute(2423, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CopyDbUsername));
                // The icon switches on _copiedDbUser: a check mark while it is true, the clipboard
                // icon otherwise. The button has no type attribute, but it sits outside any form,
                // so the default submit type has no effect here.
                __builder.AddMarkupContent(2424, _copiedDbUser ? "<i class=\"bi bi-check2\"></i>" : "<i class=\"bi bi-clipboard\"></i>");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(571, "\r\n                                    ");
                __builder.OpenElement(572, "div");
                __builder.AddAttribute(573, "class", "col-6 col-sm-4 col-lg-2");
                __builder.AddAttribute(574, "b-pyne3c7ntj");
                __builder.OpenElement(575, "div");
                __builder.AddAttribute(576, "class", "hub-field");
                __builder.AddAttribute(577, "b-pyne3c7ntj");
                __builder.AddMarkupContent(578, "<label class=\"text-muted\" b-pyne3c7ntj>Port</label>\r\n                                            ");
                __builder.OpenElement(579, "div");
                __builder.AddAttribute(580, "class", "value");
                __builder.AddAttribute(581, "b-pyne3c7ntj");
                // The port is clamped like the hub port: 0 or below shows as 0.
                __builder.AddContent(582, (_ostalo.DatabasePort > 0 ? _ostalo.DatabasePort : 0));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(583, "\r\n                                    ");
                __builder.OpenElement(584, "div");
                __builder.AddAttribute(585, "class", "col-12 col-sm-6 col-lg-4");
                __builder.AddAttribute(586, "b-pyne3c7ntj");
                __builder.OpenElement(587, "div");
                __builder.AddAttribute(588, "class", "hub-field");
                __builder.AddAttribute(589, "b-pyne3c7ntj");
                __builder.AddMarkupContent(590, "<label class=\"text-muted\" b-pyne3c7ntj>Lozinka</label>\r\n                                            ");
                __builder.OpenElement(591, "div");
                __builder.AddAttribute(592, "class", "value");
                __builder.AddAttribute(593, "b-pyne3c7ntj");
                // The password is not printed from _ostalo here. The cell shows whatever text
                // GetDbPasswordDisplay returns.
                __builder.AddContent(594, GetDbPasswordDisplay());
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(595, "\r\n\r\n\r\n");
            // Edit modal. It is always in the page and hidden by Bootstrap until something targets
            // #editModal. Its form renders with the page even while hidden, and the fields read
            // _editConfig's properties, so _editConfig must not be null during any render.
            __builder.OpenElement(596, "div");
            __builder.AddAttribute(597, "class", "modal fade");
            __builder.AddAttribute(598, "id", "editModal");
            __builder.AddAttribute(599, "tabindex", "-1");
            __builder.AddAttribute(600, "aria-labelledby", "editModalLabel");
            __builder.AddAttribute(601, "aria-hidden", "true");
            __builder.AddAttribute(602, "b-pyne3c7ntj");
            __builder.OpenElement(603, "div");
            __builder.AddAttribute(604, "class", "modal-dialog modal-lg");
            __builder.AddAttribute(605, "style", "max-width:600px;");
            __builder.AddAttribute(606, "b-pyne3c7ntj");
            __builder.OpenElement(607, "div");
            __builder.AddAttribute(608, "class", "modal-content");
            __builder.AddAttribute(609, "b-pyne3c7ntj");
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(610);
            // The EditForm tracks fields and validation against _editConfig. When _editConfig is
            // given a different object, EditForm builds a new EditContext for it. Replacing the
            // object, rather than changing its properties, therefore also drops the validation
            // messages left from the previous edit.
            __builder.AddComponentParameter(611, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(_editConfig));
            // SaveEdit runs only when every DataAnnotations rule on the model passes. A submit
            // with errors calls no handler and leaves the messages in the summary. The submit
            // button has no data-bs-dismiss, so submitting does not close the modal by itself.
            __builder.AddComponentParameter(612, "OnValidSubmit", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Forms.EditContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, SaveEdit)));
            // The child content receives the form's EditContext as context. The fields below bind
            // to _editConfig directly and do not use that parameter.
            __builder.AddAttribute(613, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.AddMarkupContent(614, "<div class=\"modal-header \" b-pyne3c7ntj><h5 class=\"modal-title\" id=\"editModalLabel\" b-pyne3c7ntj>Izmena konfiguracije</h5>\r\n                    <button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"modal\" aria-label=\"Zatvori\" b-pyne3c7ntj></button></div>\r\n                ");
                __builder2.OpenElement(615, "div");
                __builder2.AddAttribute(616, "class", "modal-body");
                __builder2.AddAttribute(617, "b-pyne3c7ntj");
                // DataAnnotationsValidator checks the model type's attribute rules on submit and
                // when a bound field changes. ValidationSummary lists all current messages at the
                // top of the body.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(618);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(619, "\r\n                    ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationSummary>(620);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(621, "\r\n                    ");
                __builder2.OpenElement(622, "div");
                __builder2.AddAttribute(623, "b-pyne3c7ntj");
                __builder2.OpenElement(624, "div");
                __builder2.AddAttribute(625, "class", "row");
                __builder2.AddAttribute(626, "b-pyne3c7ntj");
                __builder2.OpenElement(627, "div");
                __builder2.AddAttribute(628, "class", "col-md-9 mb-1");
                __builder2.AddAttribute(629, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(630, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Opis</b></label>\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(631);
                __builder2.AddComponentParameter(632, "class", "form-control");
                __builder2.AddComponentParameter(633, "style", "font-size:0.9rem;");
                // Value supplies the current text. ValueChanged writes the user's input back to
                // _editConfig.Label and re-renders the component. ValueExpression names the field
                // so that validation messages attach to Label. InputText raises the change when
                // the box loses focus, not on each keystroke.
                __builder2.AddComponentParameter(634, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editConfig.Label));
                __builder2.AddComponentParameter(635, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editConfig.Label = __value, _editConfig.Label))));
                __builder2.AddComponentParameter(636, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editConfig.Label));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(637, "\r\n\r\n                        ");
                __builder2.OpenElement(638, "div");
                __builder2.AddAttribute(639, "class", "row");
                __builder2.AddAttribute(640, "b-pyne3c7ntj");
                __builder2.OpenElement(641, "div");
                __builder2.AddAttribute(642, "class", "col-md-9 mb-3");
                __builder2.AddAttribute(643, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(644, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Client Key</b></label>\r\n                                ");
                __builder2.OpenElement(645, "div");
                __builder2.AddAttribute(646, "class", "input-group");
                __builder2.AddAttribute(647, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(648);
                __builder2.AddComponentParameter(649, "class", "form-control");
                __builder2.AddComponentParameter(650, "style", "font-size:0.9rem;");
                __builder2.AddComponentParameter(651, "placeholder", "Unesite Client Key (GUID format)");
                // The key box edits the string _clientKeyInput, not _editConfig.ClientKey. Typing
                // here leaves the model's key unchanged until some code converts the string. The
                // ValidationMessage below shows only messages recorded against
                // _editConfig.ClientKey.
                __builder2.AddComponentParameter(652, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_clientKeyInput));
                __builder2.AddComponentParameter(653, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _clientKeyInput = __value, _clientKeyInput))));
                __builder2.AddComponentParameter(654, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _clientKeyInput));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(655, "\r\n                                ");
                // The message component is typed for a nullable Guid to match
                // _editConfig.ClientKey. Changing that property's type means changing this type
                // argument too.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<System.Nullable<System.Guid>>>(656);
                __builder2.AddComponentParameter(657, "For", (System.Linq.Expressions.Expression<System.Func<System.Nullable<System.Guid>>>)(() => _editConfig.ClientKey));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(658, "\r\n                        ");
                __builder2.OpenElement(659, "div");
                __builder2.AddAttribute(660, "class", "col-md-12 mb-1");
                __builder2.AddAttribute(661, "b-pyne3c7ntj");
                __builder2.OpenElement(662, "div");
                __builder2.AddAttribute(663, "class", "form-check");
                __builder2.AddAttribute(664, "b-pyne3c7ntj");
                // The label's for attribute points at the id "isActiveCheck", so clicking the
                // label toggles the box. The add modal uses "isActiveCheckNew" because both modals
                // are in the page at the same time, and a repeated id would send label clicks to
                // the wrong box.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputCheckbox>(665);
                __builder2.AddComponentParameter(666, "class", "form-check-input");
                __builder2.AddComponentParameter(667, "id", "isActiveCheck");
                __builder2.AddComponentParameter(668, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_editConfig.IsActive));
                __builder2.AddComponentParameter(669, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editConfig.IsActive = __value, _editConfig.IsActive))));
                __builder2.AddComponentParameter(670, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Boolean>>>(() => _editConfig.IsActive));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(671, "\r\n                                ");
                __builder2.AddMarkupContent(672, "<label class=\"form-check-label\" style=\"font-size:0.9rem;\" for=\"isActiveCheck\" b-pyne3c7ntj><b b-pyne3c7ntj>Aktivna</b></label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(673, "\r\n\r\n                    <hr b-pyne3c7ntj>\r\n\r\n                    ");
                __builder2.OpenElement(674, "div");
                __builder2.AddAttribute(675, "class", "row");
                __builder2.AddAttribute(676, "b-pyne3c7ntj");
                __builder2.OpenElement(677, "div");
                __builder2.AddAttribute(678, "class", "col-md-12 mb-1 mt-1");
                __builder2.AddAttribute(679, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(680, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Baza podataka hoteliera</b></label>\r\n                            ");
                __builder2.OpenElement(681, "div");
                __builder2.AddAttribute(682, "class", "input-group");
                __builder2.AddAttribute(683, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(684);
                __builder2.AddComponentParameter(685, "class", "form-control");
                __builder2.AddComponentParameter(686, "style", "font-size:0.9rem;");
                // Read-only in the browser, so the database path cannot be typed. It changes only
                // through IzaberiHotelierDatabase on the button next to it. The binding still
                // writes back whatever value the box holds.
                __builder2.AddComponentParameter(687, "readonly", true);
                __builder2.AddComponentParameter(688, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editConfig.HotelierDatabase));
                __builder2.AddComponentParameter(689, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editConfig.HotelierDatabase = __value, _editConfig.HotelierDatabase))));
                __builder2.AddComponentParameter(690, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editConfig.HotelierDatabase));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(691, "\r\n                                ");
                __builder2.OpenElement(692, "button");
                __builder2.AddAttribute(693, "type", "button");
                __builder2.AddAttribute(694, "class", "btn btn-primary");
                // type="button" keeps this button from submitting the form. Without it, a click
                // would run validation and, if valid, SaveEdit before the picker opened.
                __builder2.AddAttribute(695, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IzaberiHotelierDatabase));
                __builder2.AddAttribute(696, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(697, "<b b-pyne3c7ntj>...</b>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(698, "\r\n\r\n                    ");
                __builder2.OpenElement(699, "div");
                __builder2.AddAttribute(700, "class", "row");
                __builder2.AddAttribute(701, "b-pyne3c7ntj");
                __builder2.OpenElement(702, "div");
                __builder2.AddAttribute(703, "class", "col-md-12 mb-1 mt-1");
                __builder2.AddAttribute(704, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(705, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Client folder hoteliera</b></label>\r\n                            ");
                __builder2.OpenElement(706, "div");
                __builder2.AddAttribute(707, "class", "input-group");
                __builder2.AddAttribute(708, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(709);
                __builder2.AddComponentParameter(710, "class", "form-control");
                __builder2.AddComponentParameter(711, "style", "font-size:0.9rem;");
                __builder2.AddComponentParameter(712, "readonly", true);
                __builder2.AddComponentParameter(713, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editConfig.HotelierClientFolder));
                __builder2.AddComponentParameter(714, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editConfig.HotelierClientFolder = __value, _editConfig.HotelierClientFolder))));
                __builder2.AddComponentParameter(715, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editConfig.HotelierClientFolder));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(716, "\r\n                                ");
                __builder2.OpenElement(717, "button");
                __builder2.AddAttribute(718, "type", "button");
                __builder2.AddAttribute(719, "class", "btn btn-primary");
                // Same pattern for the client folder: the box is read-only, the type="button"
                // button calls IzaberiClientFolder, and the form is not submitted.
                __builder2.AddAttribute(720, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IzaberiClientFolder));
                __builder2.AddAttribute(721, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(722, "<b b-pyne3c7ntj>...</b>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(723, "\r\n\r\n\r\n                    ");
                __builder2.OpenElement(724, "div");
                __builder2.AddAttribute(725, "class", "row");
                __builder2.AddAttribute(726, "b-pyne3c7ntj");
                __builder2.OpenElement(727, "div");
                __builder2.AddAttribute(728, "class", "col-md-12 mb-1");
                __builder2.AddAttribute(729, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(730, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Folder za Backup</b></label>\r\n                            ");
                __builder2.OpenElement(731, "div");
                __builder2.AddAttribute(732, "class", "input-group");
                __builder2.AddAttribute(733, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(734);
                __builder2.AddComponentParameter(735, "class", "form-control");
                __builder2.AddComponentParameter(736, "style", "font-size:0.9rem;");
                __builder2.AddComponentParameter(737, "readonly", true);
                __builder2.AddComponentParameter(738, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editConfig.BackupFolder));
                __builder2.AddComponentParameter(739, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editConfig.BackupFolder = __value, _editConfig.BackupFolder))));
                __builder2.AddComponentParameter(740, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editConfig.BackupFolder));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(741, "\r\n                                ");
                __builder2.OpenElement(742, "button");
                __builder2.AddAttribute(743, "type", "button");
                __builder2.AddAttribute(744, "class", "btn btn-primary");
                // Same pattern for the backup folder, with IzaberiBackupFolder as the handler.
                __builder2.AddAttribute(745, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IzaberiBackupFolder));
                __builder2.AddAttribute(746, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(747, "<b b-pyne3c7ntj>...</b>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(748, "\r\n\r\n\r\n                    ");
                __builder2.OpenElement(749, "div");
                __builder2.AddAttribute(750, "class", "col-md-12 mb-1");
                __builder2.AddAttribute(751, "b-pyne3c7ntj");
                __builder2.OpenElement(752, "div");
                __builder2.AddAttribute(753, "class", "form-check");
                __builder2.AddAttribute(754, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputCheckbox>(755);
                __builder2.AddComponentParameter(756, "class", "form-check-input");
                // IsHost checkbox. Its binding callback targets this component, so toggling it
                // re-renders the form at once and shows or hides the host-only fields below.
                __builder2.AddComponentParameter(757, "id", "isHostCheck");
                __builder2.AddComponentParameter(758, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_editConfig.IsHost));
                __builder2.AddComponentParameter(759, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editConfig.IsHost = __value, _editConfig.IsHost))));
                __builder2.AddComponentParameter(760, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Boolean>>>(() => _editConfig.IsHost));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(761, "\r\n                            ");
                __builder2.AddMarkupContent(762, "<label class=\"form-check-label\" style=\"font-size:0.9rem;\" for=\"isHostCheck\" b-pyne3c7ntj><b b-pyne3c7ntj>Hostovana</b></label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(763, "\r\n\r\n                    ");
                __builder2.OpenElement(764, "div");
                __builder2.AddAttribute(765, "class", "col-md-12 mb-1");
                __builder2.AddAttribute(766, "b-pyne3c7ntj");
                // The server folder field shows only while IsHost is set. Hiding it does not clear
                // _editConfig.HotelierServerFolder, so a folder chosen earlier is still on the
                // model when the form is submitted with IsHost off.
                if (_editConfig.IsHost)
                {
                    __builder2.OpenElement(767, "div");
                    __builder2.AddAttribute(768, "class", "row");
                    __builder2.AddAttribute(769, "b-pyne3c7ntj");
                    __builder2.OpenElement(770, "div");
                    __builder2.AddAttribute(771, "class", "col-12 mb-1");
                    __builder2.AddAttribute(772, "b-pyne3c7ntj");
                    __builder2.AddMarkupContent(773, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Hotelier Server Folder</b></label>\r\n                                    ");
                    __builder2.OpenElement(774, "div");
                    __builder2.AddAttribute(775, "class", "input-group w-100");
                    __builder2.AddAttribute(776, "b-pyne3c7ntj");
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(777);
                    __builder2.AddComponentParameter(778, "class", "form-control");
                    __builder2.AddComponentParameter(779, "style", "font-size:0.9rem;");
                    __builder2.AddComponentParameter(780, "readonly", true);
                    __builder2.AddComponentParameter(781, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editConfig.HotelierServerFolder));
                    __builder2.AddComponentParameter(782, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editConfig.HotelierServerFolder = __value, _editConfig.HotelierServerFolder))));
                    __builder2.AddComponentParameter(783, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editConfig.HotelierServerFolder));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(784, "\r\n                                        ");
                    __builder2.OpenElement(785, "button");
                    __builder2.AddAttribute(786, "type", "button");
                    __builder2.AddAttribute(787, "class", "btn btn-primary");
                    // IzaberiServerFolder sets the host server folder. Like the other picker
                    // buttons it is type="button", so it does not submit.
                    __builder2.AddAttribute(788, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IzaberiServerFolder));
                    __builder2.AddAttribute(789, "b-pyne3c7ntj");
                    __builder2.AddMarkupContent(790, "<b b-pyne3c7ntj>...</b>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(791, "\r\n\r\n                    ");
                __builder2.OpenElement(792, "div");
                __builder2.AddAttribute(793, "class", "col-md-12 mb-1");
                // The wrapper with the 100px style renders even when IsHost is false, and is then
                // empty.
                __builder2.AddAttribute(794, "style", "width:100px;");
                __builder2.AddAttribute(795, "b-pyne3c7ntj");
                // The host port is free text bound to a string. This form does no number parsing,
                // so whatever is typed is stored as entered. Like the folder above, it stays on
                // the model when IsHost is turned off.
                if (_editConfig.IsHost)
                {
                    __builder2.AddMarkupContent(796, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Host port</b></label>\r\n                            ");
                    __builder2.OpenElement(797, "div");
                    __builder2.AddAttribute(798, "class", "input-group");
                    __builder2.AddAttribute(799, "b-pyne3c7ntj");
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(800);
                    __builder2.AddComponentParameter(801, "class", "form-control");
                    __builder2.AddComponentParameter(802, "style", "font-size:0.9rem;");
                    __builder2.AddComponentParameter(803, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editConfig.HostPort));
                    __builder2.AddComponentParameter(804, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editConfig.HostPort = __value, _editConfig.HostPort))));
                    __builder2.AddComponentParameter(805, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editConfig.HostPort));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(806, "\r\n\r\n                ");
                // The submit button validates and, if valid, calls SaveEdit. Cancel only closes
                // the modal through data-bs-dismiss and does not reset _editConfig. Anything typed
                // before cancelling stays on that object until it is replaced.
                __builder2.AddMarkupContent(807, "<div class=\"modal-footer col-md-12\" b-pyne3c7ntj><button type=\"submit\" class=\"btn btn-primary\" style=\"width:90px;\" b-pyne3c7ntj>Sačuvaj</button>\r\n                    <button type=\"button\" class=\"btn btn-secondary\" data-bs-dismiss=\"modal\" style=\"width:90px;\" b-pyne3c7ntj>Otkaži</button></div>");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(808, "\r\n\r\n\r\n");
            // Add modal. It has the same structure as the edit modal but is bound to _newConfig
            // and saved by SaveAdd. _newConfig must likewise be non-null on every render, because
            // the hidden form still reads its properties.
            __builder.OpenElement(809, "div");
            __builder.AddAttribute(810, "class", "modal fade");
            __builder.AddAttribute(811, "id", "addModal");
            __builder.AddAttribute(812, "tabindex", "-1");
            __builder.AddAttribute(813, "aria-labelledby", "addModalLabel");
            __builder.AddAttribute(814, "aria-hidden", "true");
            __builder.AddAttribute(815, "b-pyne3c7ntj");
            __builder.OpenElement(816, "div");
            __builder.AddAttribute(817, "class", "modal-dialog modal-lg");
            __builder.AddAttribute(818, "style", "max-width:600px;");
            __builder.AddAttribute(819, "b-pyne3c7ntj");
            __builder.OpenElement(820, "div");
            __builder.AddAttribute(821, "class", "modal-content");
            __builder.AddAttribute(822, "b-pyne3c7ntj");
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(823);
            // The form tracks _newConfig. Giving _newConfig a new object gives the form a new
            // EditContext, which clears the messages from an earlier attempt.
            __builder.AddComponentParameter(824, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(_newConfig));
            __builder.AddComponentParameter(825, "OnValidSubmit", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Forms.EditContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, SaveAdd)));
            __builder.AddAttribute(826, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.AddMarkupContent(827, "<div class=\"modal-header \" b-pyne3c7ntj><h5 class=\"modal-title\" id=\"addModalLabel\" b-pyne3c7ntj>Nova konfiguracija</h5>\r\n                    <button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"modal\" aria-label=\"Zatvori\" b-pyne3c7ntj></button></div>\r\n                ");
                __builder2.OpenElement(828, "div");
                __builder2.AddAttribute(829, "class", "modal-body");
                __builder2.AddAttribute(830, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(831);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(832, "\r\n                    ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationSummary>(833);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(834, "\r\n\r\n                    ");
                __builder2.OpenElement(835, "div");
                __builder2.AddAttribute(836, "class", "row");
                __builder2.AddAttribute(837, "b-pyne3c7ntj");
                __builder2.OpenElement(838, "div");
                __builder2.AddAttribute(839, "class", "col-md-9 mb-1");
                __builder2.AddAttribute(840, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(841, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Opis</b></label>\r\n                            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(842);
                __builder2.AddComponentParameter(843, "class", "form-control");
                __builder2.AddComponentParameter(844, "style", "font-size:0.9rem;");
                __builder2.AddComponentParameter(845, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_newConfig.Label));
                __builder2.AddComponentParameter(846, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newConfig.Label = __value, _newConfig.Label))));
                __builder2.AddComponentParameter(847, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _newConfig.Label));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(848, "\r\n\r\n                    ");
                __builder2.OpenElement(849, "div");
                __builder2.AddAttribute(850, "class", "row");
                __builder2.AddAttribute(851, "b-pyne3c7ntj");
                __builder2.OpenElement(852, "div");
                __builder2.AddAttribute(853, "class", "col-md-9 mb-3");
                __builder2.AddAttribute(854, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(855, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Client Key</b></label>\r\n                            ");
                __builder2.OpenElement(856, "div");
                __builder2.AddAttribute(857, "class", "input-group");
                __builder2.AddAttribute(858, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(859);
                __builder2.AddComponentParameter(860, "class", "form-control");
                __builder2.AddComponentParameter(861, "style", "font-size:0.9rem;");
                __builder2.AddComponentParameter(862, "placeholder", "Unesite Client Key (GUID format)");
                // This string field is separate from the edit modal's _clientKeyInput, so text
                // typed in one modal does not appear in the other. Unlike the edit modal, no
                // ValidationMessage follows this box.
                __builder2.AddComponentParameter(863, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_clientKeyInputNew));
                __builder2.AddComponentParameter(864, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _clientKeyInputNew = __value, _clientKeyInputNew))));
                __builder2.AddComponentParameter(865, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _clientKeyInputNew));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(866, "\r\n                            ");
                __builder2.AddMarkupContent(867, "<small class=\"text-muted\" b-pyne3c7ntj>Ostavite prazno da se automatski generiše.</small>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(868, "\r\n\r\n                    ");
                __builder2.OpenElement(869, "div");
                __builder2.AddAttribute(870, "class", "col-md-12 mb-1");
                __builder2.AddAttribute(871, "b-pyne3c7ntj");
                __builder2.OpenElement(872, "div");
                __builder2.AddAttribute(873, "class", "form-check");
                __builder2.AddAttribute(874, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputCheckbox>(875);
                __builder2.AddComponentParameter(876, "class", "form-check-input");
                // Its own id, so this label toggles this box and not the one in the edit modal.
                __builder2.AddComponentParameter(877, "id", "isActiveCheckNew");
                __builder2.AddComponentParameter(878, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_newConfig.IsActive));
                __builder2.AddComponentParameter(879, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newConfig.IsActive = __value, _newConfig.IsActive))));
                __builder2.AddComponentParameter(880, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Boolean>>>(() => _newConfig.IsActive));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(881, "\r\n                            ");
                __builder2.AddMarkupContent(882, "<label class=\"form-check-label\" style=\"font-size:0.9rem;\" for=\"isActiveCheckNew\" b-pyne3c7ntj><b b-pyne3c7ntj>Aktivna</b></label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(883, "\r\n\r\n                    <hr b-pyne3c7ntj>\r\n\r\n                    ");
                __builder2.OpenElement(884, "div");
                __builder2.AddAttribute(885, "class", "row");
                __builder2.AddAttribute(886, "b-pyne3c7ntj");
                __builder2.OpenElement(887, "div");
                __builder2.AddAttribute(888, "class", "col-md-12 mb-1 mt-1");
                __builder2.AddAttribute(889, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(890, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Baza podataka hoteliera</b></label>\r\n                            ");
                __builder2.OpenElement(891, "div");
                __builder2.AddAttribute(892, "class", "input-group");
                __builder2.AddAttribute(893, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(894);
                __builder2.AddComponentParameter(895, "class", "form-control");
                __builder2.AddComponentParameter(896, "style", "font-size:0.9rem;");
                __builder2.AddComponentParameter(897, "readonly", true);
                __builder2.AddComponentParameter(898, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_newConfig.HotelierDatabase));
                __builder2.AddComponentParameter(899, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newConfig.HotelierDatabase = __value, _newConfig.HotelierDatabase))));
                __builder2.AddComponentParameter(900, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _newConfig.HotelierDatabase));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(901, "\r\n                                ");
                __builder2.OpenElement(902, "button");
                __builder2.AddAttribute(903, "type", "button");
                __builder2.AddAttribute(904, "class", "btn btn-primary");
                // The add modal's database button uses IzaberiHotelierDatabaseNew, a handler
                // separate from the edit modal's IzaberiHotelierDatabase.
                __builder2.AddAttribute(905, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IzaberiHotelierDatabaseNew));
                __builder2.AddAttribute(906, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(907, "<b b-pyne3c7ntj>...</b>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(908, "\r\n\r\n                    ");
                __builder2.OpenElement(909, "div");
                __builder2.AddAttribute(910, "class", "row");
                __builder2.AddAttribute(911, "b-pyne3c7ntj");
                __builder2.OpenElement(912, "div");
                __builder2.AddAttribute(913, "class", "col-md-12 mb-1 mt-1");
                __builder2.AddAttribute(914, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(915, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Client folder hoteliera</b></label>\r\n                            ");
                __builder2.OpenElement(916, "div");
                __builder2.AddAttribute(917, "class", "input-group");
                __builder2.AddAttribute(918, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(919);
                __builder2.AddComponentParameter(920, "class", "form-control");
                __builder2.AddComponentParameter(921, "style", "font-size:0.9rem;");
                __builder2.AddComponentParameter(922, "readonly", true);
                __builder2.AddComponentParameter(923, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_newConfig.HotelierClientFolder));
                __builder2.AddComponentParameter(924, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newConfig.HotelierClientFolder = __value, _newConfig.HotelierClientFolder))));
                __builder2.AddComponentParameter(925, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _newConfig.HotelierClientFolder));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(926, "\r\n                                ");
                __builder2.OpenElement(927, "button");
                __builder2.AddAttribute(928, "type", "button");
                __builder2.AddAttribute(929, "class", "btn btn-primary");
                // IzaberiClientFolderNew, again separate from the edit modal's handler, with
                // type="button" so the form is not submitted.
                __builder2.AddAttribute(930, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IzaberiClientFolderNew));
                __builder2.AddAttribute(931, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(932, "<b b-pyne3c7ntj>...</b>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(933, "\r\n\r\n                    ");
                __builder2.OpenElement(934, "div");
                __builder2.AddAttribute(935, "class", "row");
                __builder2.AddAttribute(936, "b-pyne3c7ntj");
                __builder2.OpenElement(937, "div");
                __builder2.AddAttribute(938, "class", "col-md-12 mb-1");
                __builder2.AddAttribute(939, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(940, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Folder za Backup</b></label>\r\n                            ");
                __builder2.OpenElement(941, "div");
                __builder2.AddAttribute(942, "class", "input-group");
                __builder2.AddAttribute(943, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(944);
                __builder2.AddComponentParameter(945, "class", "form-control");
                __builder2.AddComponentParameter(946, "style", "font-size:0.9rem;");
                __builder2.AddComponentParameter(947, "readonly", true);
                __builder2.AddComponentParameter(948, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_newConfig.BackupFolder));
                __builder2.AddComponentParameter(949, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newConfig.BackupFolder = __value, _newConfig.BackupFolder))));
                __builder2.AddComponentParameter(950, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _newConfig.BackupFolder));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(951, "\r\n                                ");
                __builder2.OpenElement(952, "button");
                __builder2.AddAttribute(953, "type", "button");
                __builder2.AddAttribute(954, "class", "btn btn-primary");
                // IzaberiBackupFolderNew for the backup folder of the new configuration.
                __builder2.AddAttribute(955, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IzaberiBackupFolderNew));
                __builder2.AddAttribute(956, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(957, "<b b-pyne3c7ntj>...</b>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(958, "\r\n\r\n                    ");
                __builder2.OpenElement(959, "div");
                __builder2.AddAttribute(960, "class", "col-md-12 mb-1");
                __builder2.AddAttribute(961, "b-pyne3c7ntj");
                __builder2.OpenElement(962, "div");
                __builder2.AddAttribute(963, "class", "form-check");
                __builder2.AddAttribute(964, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputCheckbox>(965);
                __builder2.AddComponentParameter(966, "class", "form-check-input");
                // The IsHost checkbox for the new configuration, with its own id. Changing it
                // re-renders the host port and server folder blocks below.
                __builder2.AddComponentParameter(967, "id", "isHostCheckNew");
                __builder2.AddComponentParameter(968, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_newConfig.IsHost));
                __builder2.AddComponentParameter(969, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newConfig.IsHost = __value, _newConfig.IsHost))));
                __builder2.AddComponentParameter(970, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Boolean>>>(() => _newConfig.IsHost));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(971, "\r\n                            ");
                __builder2.AddMarkupContent(972, "<label class=\"form-check-label\" style=\"font-size:0.9rem;\" for=\"isHostCheckNew\" b-pyne3c7ntj><b b-pyne3c7ntj>Hostovana</b></label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(973, "\r\n\r\n                    ");
                __builder2.OpenElement(974, "div");
                __builder2.AddAttribute(975, "class", "col-md-12 mb-1");
                __builder2.AddAttribute(976, "style", "width:100px;");
                __builder2.AddAttribute(977, "b-pyne3c7ntj");
                // In this form the host port comes before the server folder, the reverse of the
                // edit modal. Both blocks still depend only on _newConfig.IsHost.
                if (_newConfig.IsHost)
                {
                    __builder2.AddMarkupContent(978, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Host port</b></label>\r\n                            ");
                    __builder2.OpenElement(979, "div");
                    __builder2.AddAttribute(980, "class", "input-group");
                    __builder2.AddAttribute(981, "b-pyne3c7ntj");
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(982);
                    __builder2.AddComponentParameter(983, "class", "form-control");
                    __builder2.AddComponentParameter(984, "style", "font-size:0.9rem;");
                    __builder2.AddComponentParameter(985, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_newConfig.HostPort));
                    __builder2.AddComponentParameter(986, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newConfig.HostPort = __value, _newConfig.HostPort))));
                    __builder2.AddComponentParameter(987, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _newConfig.HostPort));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(988, "\r\n                    ");
                __builder2.OpenElement(989, "div");
                __builder2.AddAttribute(990, "class", "row");
                __builder2.AddAttribute(991, "b-pyne3c7ntj");
                __builder2.OpenElement(992, "div");
                __builder2.AddAttribute(993, "class", "col-md-12 mb-1");
                __builder2.AddAttribute(994, "b-pyne3c7ntj");
                // The server folder block has its own row wrapper, which renders empty when IsHost
                // is off. Values chosen earlier stay on _newConfig while the block is hidden.
                if (_newConfig.IsHost)
                {
                    __builder2.AddMarkupContent(995, "<label class=\"form-label\" style=\"font-size:0.9rem;\" b-pyne3c7ntj><b b-pyne3c7ntj>Hotelier server folder</b></label>\r\n                                ");
                    __builder2.OpenElement(996, "div");
                    __builder2.AddAttribute(997, "class", "input-group");
                    __builder2.AddAttribute(998, "b-pyne3c7ntj");
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(999);
                    __builder2.AddComponentParameter(1000, "class", "form-control");
                    __builder2.AddComponentParameter(1001, "style", "font-size:0.9rem;");
                    __builder2.AddComponentParameter(1002, "readonly", true);
                    __builder2.AddComponentParameter(1003, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_newConfig.HotelierServerFolder));
                    __builder2.AddComponentParameter(1004, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _newConfig.HotelierServerFolder = __value, _newConfig.HotelierServerFolder))));
                    __builder2.AddComponentParameter(1005, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _newConfig.HotelierServerFolder));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(1006, "\r\n                                    ");
                    __builder2.OpenElement(1007, "button");
                    __builder2.AddAttribute(1008, "type", "button");
                    __builder2.AddAttribute(1009, "class", "btn btn-primary");
                    // IzaberiServerFolderNew fills the server folder of the new configuration.
                    __builder2.AddAttribute(1010, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IzaberiServerFolderNew));
                    __builder2.AddAttribute(1011, "b-pyne3c7ntj");
                    __builder2.AddMarkupContent(1012, "<b b-pyne3c7ntj>...</b>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1013, "\r\n\r\n                ");
                // Submit validates and calls SaveAdd. Cancel only closes the modal, so _newConfig
                // keeps what was typed until StartAdd or another handler replaces or clears it.
                __builder2.AddMarkupContent(1014, "<div class=\"modal-footer col-md-12\" b-pyne3c7ntj><button type=\"submit\" class=\"btn btn-primary\" style=\"width:90px;\" b-pyne3c7ntj>Sačuvaj</button>\r\n                    <button type=\"button\" class=\"btn btn-secondary\" data-bs-dismiss=\"modal\" style=\"width:90px;\" b-pyne3c7ntj>Otkaži</button></div>");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(1015, "\r\n\r\n\r\n");
            // FTP modal used for both adding and editing. Everywhere below, _editFtp.Id of 0 is
            // treated as a new server and any other value as an existing one.
            __builder.OpenElement(1016, "div");
            __builder.AddAttribute(1017, "class", "modal fade");
            __builder.AddAttribute(1018, "id", "ftpModal");
            __builder.AddAttribute(1019, "tabindex", "-1");
            __builder.AddAttribute(1020, "aria-labelledby", "ftpModalLabel");
            __builder.AddAttribute(1021, "aria-hidden", "true");
            __builder.AddAttribute(1022, "b-pyne3c7ntj");
            __builder.OpenElement(1023, "div");
            __builder.AddAttribute(1024, "class", "modal-dialog modal-lg");
            __builder.AddAttribute(1025, "b-pyne3c7ntj");
            __builder.OpenElement(1026, "div");
            __builder.AddAttribute(1027, "class", "modal-content");
            __builder.AddAttribute(1028, "b-pyne3c7ntj");
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(1029);
            __builder.AddComponentParameter(1030, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(_editFtp));
            // SaveFtp runs only after the DataAnnotations rules on _editFtp pass.
            __builder.AddComponentParameter(1031, "OnValidSubmit", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Forms.EditContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, SaveFtp)));
            __builder.AddAttribute(1032, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.OpenElement(1033, "div");
                __builder2.AddAttribute(1034, "class", "modal-header");
                __builder2.AddAttribute(1035, "b-pyne3c7ntj");
                __builder2.OpenElement(1036, "h5");
                __builder2.AddAttribute(1037, "class", "modal-title");
                __builder2.AddAttribute(1038, "id", "ftpModalLabel");
                __builder2.AddAttribute(1039, "b-pyne3c7ntj");
                // Title chosen by the same Id test as the rest of the modal.
                __builder2.AddContent(1040, _editFtp.Id == 0 ? "Novi FTP Server" : "Izmena FTP Servera");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1041, "\r\n                    <button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"modal\" aria-label=\"Zatvori\" b-pyne3c7ntj></button>");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1042, "\r\n                ");
                __builder2.OpenElement(1043, "div");
                __builder2.AddAttribute(1044, "class", "modal-body");
                __builder2.AddAttribute(1045, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(1046);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1047, "\r\n                    ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationSummary>(1048);
                __builder2.CloseComponent();
                // _lastTestResult is nullable and shows until it is dismissed or replaced. The
                // modal stays in the page between openings, so a result from an earlier test is
                // still visible when the modal opens again, unless the handler that opens it sets
                // the field to null.
                if (_lastTestResult.HasValue)
                {
                    __builder2.OpenElement(1049, "div");
                    // Green for a successful test, red for a failure. The failure text appends
                    // _lastTestResult.Value.Error after a fixed prefix.
                    __builder2.AddAttribute(1050, "class", "alert " + (_lastTestResult.Value.Success ? "alert-success" : "alert-danger") + " alert-dismissible fade show mb-3");
                    __builder2.AddAttribute(1051, "role", "alert");
                    __builder2.AddAttribute(1052, "b-pyne3c7ntj");
                    if (_lastTestResult.Value.Success)
                    {
                        __builder2.AddMarkupContent(1053, "<i class=\"bi bi-check-circle me-1\" b-pyne3c7ntj></i>\r\n                                ");
                        __builder2.AddMarkupContent(1054, "<span b-pyne3c7ntj>Uspešno povezivanje na FTP server.</span>");
                    }
                    else
                    {
                        __builder2.AddMarkupContent(1055, "<i class=\"bi bi-x-circle me-1\" b-pyne3c7ntj></i>\r\n                                ");
                        __builder2.OpenElement(1056, "span");
                        __builder2.AddAttribute(1057, "b-pyne3c7ntj");
                        __builder2.AddMarkupContent(1058, "Greška prilikom povezivanja: ");
                        __builder2.AddContent(1059, _lastTestResult.Value.Error);
                        __builder2.CloseElement();
                    }
                    __builder2.OpenElement(1060, "button");
                    __builder2.AddAttribute(1061, "type", "button");
                    __builder2.AddAttribute(1062, "class", "btn-close");
                    // Dismissing sets _lastTestResult to null, and the alert is gone on the next
                    // render.
                    __builder2.AddAttribute(1063, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _lastTestResult = null));
                    __builder2.AddAttribute(1064, "aria-label", "Close");
                    __builder2.AddAttribute(1065, "b-pyne3c7ntj");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                __builder2.OpenElement(1066, "div");
                __builder2.AddAttribute(1067, "class", "row mb-3");
                __builder2.AddAttribute(1068, "b-pyne3c7ntj");
                __builder2.OpenElement(1069, "div");
                __builder2.AddAttribute(1070, "class", "col-md-6");
                __builder2.AddAttribute(1071, "b-pyne3c7ntj");
                __builder2.OpenElement(1072, "div");
                __builder2.AddAttribute(1073, "class", "form-group");
                __builder2.AddAttribute(1074, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1075, "<label class=\"form-label\" b-pyne3c7ntj>Naziv</label>\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(1076);
                __builder2.AddComponentParameter(1077, "class", "form-control");
                __builder2.AddComponentParameter(1078, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editFtp.Name));
                __builder2.AddComponentParameter(1079, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editFtp.Name = __value, _editFtp.Name))));
                __builder2.AddComponentParameter(1080, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editFtp.Name));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1081, "\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<System.String>>(1082);
                // ValidationMessage for Name. Each FTP field has its own message component, unlike
                // the configuration forms, which rely mostly on the summary.
                __builder2.AddComponentParameter(1083, "For", (System.Linq.Expressions.Expression<System.Func<System.String>>)(() => _editFtp.Name));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1084, "\r\n                        ");
                __builder2.OpenElement(1085, "div");
                __builder2.AddAttribute(1086, "class", "col-md-6");
                __builder2.AddAttribute(1087, "b-pyne3c7ntj");
                __builder2.OpenElement(1088, "div");
                __builder2.AddAttribute(1089, "class", "form-group");
                __builder2.AddAttribute(1090, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1091, "<label class=\"form-label\" b-pyne3c7ntj>Adresa</label>\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(1092);
                __builder2.AddComponentParameter(1093, "class", "form-control");
                __builder2.AddComponentParameter(1094, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editFtp.Address));
                __builder2.AddComponentParameter(1095, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editFtp.Address = __value, _editFtp.Address))));
                __builder2.AddComponentParameter(1096, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editFtp.Address));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1097, "\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<System.String>>(1098);
                __builder2.AddComponentParameter(1099, "For", (System.Linq.Expressions.Expression<System.Func<System.String>>)(() => _editFtp.Address));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1100, "\r\n\r\n                    ");
                __builder2.OpenElement(1101, "div");
                __builder2.AddAttribute(1102, "class", "row mb-3");
                __builder2.AddAttribute(1103, "b-pyne3c7ntj");
                __builder2.OpenElement(1104, "div");
                __builder2.AddAttribute(1105, "class", "col-md-6");
                __builder2.AddAttribute(1106, "b-pyne3c7ntj");
                __builder2.OpenElement(1107, "div");
                __builder2.AddAttribute(1108, "class", "form-group");
                __builder2.AddAttribute(1109, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1110, "<label class=\"form-label\" b-pyne3c7ntj>Port</label>\r\n                                ");
                // InputNumber<int> for the port. Text that does not parse as an integer, an empty
                // box included, is rejected with a parse message and does not change
                // _editFtp.Port.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputNumber<System.Int32>>(1111);
                __builder2.AddComponentParameter(1112, "class", "form-control");
                __builder2.AddComponentParameter(1113, "Value", _editFtp.Port);
                __builder2.AddComponentParameter(1114, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editFtp.Port = __value, _editFtp.Port)));
                __builder2.AddComponentParameter(1115, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Int32>>)(() => _editFtp.Port));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1116, "\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<System.Int32>>(1117);
                __builder2.AddComponentParameter(1118, "For", (System.Linq.Expressions.Expression<System.Func<System.Int32>>)(() => _editFtp.Port));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1119, "\r\n                        ");
                __builder2.OpenElement(1120, "div");
                __builder2.AddAttribute(1121, "class", "col-md-6");
                __builder2.AddAttribute(1122, "b-pyne3c7ntj");
                __builder2.OpenElement(1123, "div");
                __builder2.AddAttribute(1124, "class", "form-group");
                __builder2.AddAttribute(1125, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1126, "<label class=\"form-label\" b-pyne3c7ntj>Tip enkripcije</label>\r\n                                ");
                // InputSelect<string> with four options. The first option's value attribute has no
                // text, so choosing it stores an empty string. The others store "Implicit",
                // "Explicit" or "SFTP". These stored texts are what GetEncryptionLabel and
                // GetEncBadgeClass receive when the list is drawn.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputSelect<System.String>>(1127);
                __builder2.AddComponentParameter(1128, "class", "form-control");
                __builder2.AddComponentParameter(1129, "Value", _editFtp.Encryption);
                __builder2.AddComponentParameter(1130, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editFtp.Encryption = __value, _editFtp.Encryption)));
                __builder2.AddComponentParameter(1131, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.String>>)(() => _editFtp.Encryption));
                __builder2.AddComponentParameter(1132, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddMarkupContent(1133, "<option value b-pyne3c7ntj>Bez enkripcije</option>\r\n                                    ");
                    __builder3.AddMarkupContent(1134, "<option value=\"Implicit\" b-pyne3c7ntj>FTPS (Implicit)</option>\r\n                                    ");
                    __builder3.AddMarkupContent(1135, "<option value=\"Explicit\" b-pyne3c7ntj>FTPS (Explicit)</option>\r\n                                    ");
                    __builder3.AddMarkupContent(1136, "<option value=\"SFTP\" b-pyne3c7ntj>SFTP</option>");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1137, "\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<System.String>>(1138);
                __builder2.AddComponentParameter(1139, "For", (System.Linq.Expressions.Expression<System.Func<System.String>>)(() => _editFtp.Encryption));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1140, "\r\n\r\n                    ");
                __builder2.OpenElement(1141, "div");
                __builder2.AddAttribute(1142, "class", "row mb-3");
                __builder2.AddAttribute(1143, "b-pyne3c7ntj");
                __builder2.OpenElement(1144, "div");
                __builder2.AddAttribute(1145, "class", "col-md-6");
                __builder2.AddAttribute(1146, "b-pyne3c7ntj");
                __builder2.OpenElement(1147, "div");
                __builder2.AddAttribute(1148, "class", "form-group");
                __builder2.AddAttribute(1149, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1150, "<label class=\"form-label\" b-pyne3c7ntj>Korisničko ime</label>\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(1151);
                __builder2.AddComponentParameter(1152, "class", "form-control");
                __builder2.AddComponentParameter(1153, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editFtp.Username));
                __builder2.AddComponentParameter(1154, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editFtp.Username = __value, _editFtp.Username))));
                __builder2.AddComponentParameter(1155, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editFtp.Username));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1156, "\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<System.String>>(1157);
                __builder2.AddComponentParameter(1158, "For", (System.Linq.Expressions.Expression<System.Func<System.String>>)(() => _editFtp.Username));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1159, "\r\n                        ");
                __builder2.OpenElement(1160, "div");
                __builder2.AddAttribute(1161, "class", "col-md-6");
                __builder2.AddAttribute(1162, "b-pyne3c7ntj");
                __builder2.OpenElement(1163, "div");
                __builder2.AddAttribute(1164, "class", "form-group");
                __builder2.AddAttribute(1165, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1166, "<label class=\"form-label\" b-pyne3c7ntj>Lozinka</label>\r\n\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(1167);
                // type="password" only masks the characters on screen. The bound value in
                // _editFtp.Password is a plain string.
                __builder2.AddComponentParameter(1168, "type", "password");
                __builder2.AddComponentParameter(1169, "class", "form-control");
                __builder2.AddComponentParameter(1170, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_editFtp.Password));
                __builder2.AddComponentParameter(1171, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editFtp.Password = __value, _editFtp.Password))));
                __builder2.AddComponentParameter(1172, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _editFtp.Password));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1173, "\r\n                                ");
                __builder2.OpenElement(1174, "small");
                __builder2.AddAttribute(1175, "class", "form-text text-muted");
                __builder2.AddAttribute(1176, "b-pyne3c7ntj");
                // The hint about leaving the password blank shows only when an existing server is
                // being edited.
                if (_editFtp.Id != 0)
                {
                    __builder2.AddMarkupContent(1177, "<span b-pyne3c7ntj>Ostavite prazno da zadržite postojeću lozinku</span>");
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1178, "\r\n                                ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<System.String>>(1179);
                __builder2.AddComponentParameter(1180, "For", (System.Linq.Expressions.Expression<System.Func<System.String>>)(() => _editFtp.Password));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                // The EnableDelete checkbox shows for a new server, and for an existing one only
                // while EnableDelete is already true. An existing server saved with the flag off
                // cannot be switched on from this form. Unchecking it on an existing server hides
                // the checkbox and the delete button on the next render. Both branches render the
                // same checkbox under different sequence numbers.
                if (_editFtp.Id == 0)
                {
                    __builder2.OpenElement(1181, "div");
                    __builder2.AddAttribute(1182, "class", "mb-3");
                    __builder2.AddAttribute(1183, "b-pyne3c7ntj");
                    __builder2.OpenElement(1184, "div");
                    __builder2.AddAttribute(1185, "class", "form-check");
                    __builder2.AddAttribute(1186, "b-pyne3c7ntj");
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputCheckbox>(1187);
                    __builder2.AddComponentParameter(1188, "class", "form-check-input");
                    __builder2.AddComponentParameter(1189, "id", "enableDelete");
                    __builder2.AddComponentParameter(1190, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_editFtp.EnableDelete));
                    __builder2.AddComponentParameter(1191, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editFtp.EnableDelete = __value, _editFtp.EnableDelete))));
                    __builder2.AddComponentParameter(1192, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Boolean>>>(() => _editFtp.EnableDelete));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(1193, "\r\n                                ");
                    __builder2.AddMarkupContent(1194, "<label class=\"form-check-label\" for=\"enableDelete\" b-pyne3c7ntj>\r\n                                    Dozvoli brisanje\r\n                                </label>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                else if (_editFtp.Id != 0 && _editFtp.EnableDelete)
                {
                    __builder2.OpenElement(1195, "div");
                    __builder2.AddAttribute(1196, "class", "mb-3");
                    __builder2.AddAttribute(1197, "b-pyne3c7ntj");
                    __builder2.OpenElement(1198, "div");
                    __builder2.AddAttribute(1199, "class", "form-check");
                    __builder2.AddAttribute(1200, "b-pyne3c7ntj");
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputCheckbox>(1201);
                    __builder2.AddComponentParameter(1202, "class", "form-check-input");
                    __builder2.AddComponentParameter(1203, "id", "enableDelete");
                    __builder2.AddComponentParameter(1204, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_editFtp.EnableDelete));
                    __builder2.AddComponentParameter(1205, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _editFtp.EnableDelete = __value, _editFtp.EnableDelete))));
                    __builder2.AddComponentParameter(1206, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Boolean>>>(() => _editFtp.EnableDelete));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(1207, "\r\n                                    ");
                    __builder2.AddMarkupContent(1208, "<label class=\"form-check-label\" for=\"enableDelete\" b-pyne3c7ntj>\r\n                                        Dozvoli brisanje\r\n                                    </label>");
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                }
                __builder2.OpenElement(1209, "div");
                __builder2.AddAttribute(1210, "class", "mb-3 text-end");
                __builder2.AddAttribute(1211, "b-pyne3c7ntj");
                __builder2.OpenElement(1212, "button");
                __builder2.AddAttribute(1213, "type", "button");
                __builder2.AddAttribute(1214, "class", "btn btn-outline-primary");
                // The test button is type="button", so it runs TestFtpConnection without
                // submitting or validating the form. An address can therefore be tested before the
                // rest of the form is valid. The wrapping async lambda lets the component
                // re-render when the test finishes.
                __builder2.AddAttribute(1215, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () =>
                {
                    await TestFtpConnection();
                }
                ));
                // Disabled while _isTesting is true or Address is null or empty. IsNullOrEmpty is
                // used, so an address of only spaces still enables the button.
                __builder2.AddAttribute(1216, "disabled", _isTesting || string.IsNullOrEmpty(_editFtp.Address));
                __builder2.AddAttribute(1217, "b-pyne3c7ntj");
                // The content switches to a spinner and text while _isTesting is true, so a
                // handler that sets the flag before awaiting shows progress during the test.
                if (_isTesting)
                {
                    __builder2.AddMarkupContent(1218, "<div class=\"d-flex alignments-center gap-2\" b-pyne3c7ntj><div class=\"spinner-border spinner-border-sm\" role=\"status\" b-pyne3c7ntj><span class=\"visually-hidden\" b-pyne3c7ntj>Testiranje...</span></div>\r\n                                    <span b-pyne3c7ntj>Testiranje...</span></div>");
                }
                else
                {
                    __builder2.AddMarkupContent(1219, "<span b-pyne3c7ntj><i class=\"bi bi-lightning-charge me-1\" b-pyne3c7ntj></i>Testiraj konekciju</span>");
                }
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1220, "\r\n                ");
                __builder2.OpenElement(1221, "div");
                __builder2.AddAttribute(1222, "class", "modal-footer justify-content-between");
                __builder2.AddAttribute(1223, "b-pyne3c7ntj");
                __builder2.OpenElement(1224, "div");
                __builder2.AddAttribute(1225, "b-pyne3c7ntj");
                // The delete button shows only for an existing server whose EnableDelete is on.
                // The lambda reads _editFtp.Id when clicked, not when rendered, so it deletes
                // whichever server _editFtp holds at that moment. It is type="button", so no
                // validation runs first.
                if (_editFtp.Id != 0 && _editFtp.EnableDelete)
                {
                    __builder2.OpenElement(1226, "button");
                    __builder2.AddAttribute(1227, "type", "button");
                    __builder2.AddAttribute(1228, "class", "btn btn-danger");
                    __builder2.AddAttribute(1229, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => DeleteFtp(_editFtp.Id)));
                    __builder2.AddAttribute(1230, "disabled", !_editFtp.EnableDelete);
                    __builder2.AddAttribute(1231, "b-pyne3c7ntj");
                    __builder2.AddMarkupContent(1232, "<i class=\"bi bi-trash me-1\" b-pyne3c7ntj></i> Obriši\r\n                            ");
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1233, "\r\n                    ");
                // Submit validates and calls SaveFtp. Cancel only closes the modal and leaves
                // _editFtp as it was.
                __builder2.AddMarkupContent(1234, "<div b-pyne3c7ntj><button type=\"submit\" class=\"btn btn-primary\" b-pyne3c7ntj>Sačuvaj</button>\r\n                        <button type=\"button\" class=\"btn btn-secondary\" data-bs-dismiss=\"modal\" b-pyne3c7ntj>Otkaži</button></div>");
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(1235, "\r\n\r\n\r\n");
            // Hub modal. The form edits _hubEdit and SaveHub saves it, while the hub card above
            // reads _hub. Unless both fields refer to the same object, values typed here show on
            // the card only after _hub is updated.
            __builder.OpenElement(1236, "div");
            __builder.AddAttribute(1237, "class", "modal fade");
            __builder.AddAttribute(1238, "id", "hubModal");
            __builder.AddAttribute(1239, "tabindex", "-1");
            __builder.AddAttribute(1240, "aria-labelledby", "hubModalLabel");
            __builder.AddAttribute(1241, "aria-hidden", "true");
            __builder.AddAttribute(1242, "b-pyne3c7ntj");
            __builder.OpenElement(1243, "div");
            __builder.AddAttribute(1244, "class", "modal-dialog modal-lg");
            __builder.AddAttribute(1245, "style", "max-width:600px;");
            __builder.AddAttribute(1246, "b-pyne3c7ntj");
            __builder.OpenElement(1247, "div");
            __builder.AddAttribute(1248, "class", "modal-content");
            __builder.AddAttribute(1249, "b-pyne3c7ntj");
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(1250);
            __builder.AddComponentParameter(1251, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(_hubEdit));
            __builder.AddComponentParameter(1252, "OnValidSubmit", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Forms.EditContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, SaveHub)));
            __builder.AddAttribute(1253, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.AddMarkupContent(1254, "<div class=\"modal-header\" b-pyne3c7ntj><h5 class=\"modal-title\" id=\"hubModalLabel\" b-pyne3c7ntj>Izmena HUB podešavanja</h5>\r\n                    <button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"modal\" aria-label=\"Zatvori\" b-pyne3c7ntj></button></div>\r\n                ");
                __builder2.OpenElement(1255, "div");
                __builder2.AddAttribute(1256, "class", "modal-body");
                __builder2.AddAttribute(1257, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(1258);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1259, "\r\n                    ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationSummary>(1260);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1261, "\r\n\r\n                    ");
                __builder2.OpenElement(1262, "div");
                __builder2.AddAttribute(1263, "class", "row mb-3");
                __builder2.AddAttribute(1264, "b-pyne3c7ntj");
                __builder2.OpenElement(1265, "div");
                __builder2.AddAttribute(1266, "class", "col-md-12");
                __builder2.AddAttribute(1267, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1268, "<label class=\"form-label\" b-pyne3c7ntj><b b-pyne3c7ntj>Naziv</b></label>\r\n                            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(1269);
                __builder2.AddComponentParameter(1270, "class", "form-control");
                __builder2.AddComponentParameter(1271, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_hubEdit.HubName));
                __builder2.AddComponentParameter(1272, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _hubEdit.HubName = __value, _hubEdit.HubName))));
                __builder2.AddComponentParameter(1273, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _hubEdit.HubName));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1274, "\r\n\r\n                    ");
                __builder2.OpenElement(1275, "div");
                __builder2.AddAttribute(1276, "class", "row mb-3");
                __builder2.AddAttribute(1277, "b-pyne3c7ntj");
                __builder2.OpenElement(1278, "div");
                __builder2.AddAttribute(1279, "class", "col-md-8");
                __builder2.AddAttribute(1280, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1281, "<label class=\"form-label\" b-pyne3c7ntj><b b-pyne3c7ntj>Adresa</b></label>\r\n                            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(1282);
                __builder2.AddComponentParameter(1283, "class", "form-control");
                __builder2.AddComponentParameter(1284, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_hubEdit.HubAddress));
                __builder2.AddComponentParameter(1285, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _hubEdit.HubAddress = __value, _hubEdit.HubAddress))));
                __builder2.AddComponentParameter(1286, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _hubEdit.HubAddress));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1287, "\r\n                        ");
                __builder2.OpenElement(1288, "div");
                __builder2.AddAttribute(1289, "class", "col-md-4");
                __builder2.AddAttribute(1290, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1291, "<label class=\"form-label\" b-pyne3c7ntj><b b-pyne3c7ntj>Port</b></label>\r\n                            ");
                // HubPort is always editable, whatever the KoristiPort checkbox says. Its value
                // stays on _hubEdit while the checkbox is off. A non-integer or empty entry is
                // rejected by InputNumber's parsing.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputNumber<System.Int32>>(1292);
                __builder2.AddComponentParameter(1293, "class", "form-control");
                __builder2.AddComponentParameter(1294, "Value", _hubEdit.HubPort);
                __builder2.AddComponentParameter(1295, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _hubEdit.HubPort = __value, _hubEdit.HubPort)));
                __builder2.AddComponentParameter(1296, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Int32>>)(() => _hubEdit.HubPort));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1297, "\r\n\r\n                    ");
                __builder2.OpenElement(1298, "div");
                __builder2.AddAttribute(1299, "class", "row mb-3");
                __builder2.AddAttribute(1300, "b-pyne3c7ntj");
                __builder2.OpenElement(1301, "div");
                __builder2.AddAttribute(1302, "class", "col-md-6");
                __builder2.AddAttribute(1303, "b-pyne3c7ntj");
                __builder2.OpenElement(1304, "div");
                __builder2.AddAttribute(1305, "class", "form-check");
                __builder2.AddAttribute(1306, "b-pyne3c7ntj");
                // KoristiPort checkbox. On the card, it decides whether the port chip and Port
                // field appear.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputCheckbox>(1307);
                __builder2.AddComponentParameter(1308, "class", "form-check-input");
                __builder2.AddComponentParameter(1309, "id", "koristiPortCheck");
                __builder2.AddComponentParameter(1310, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(_hubEdit.KoristiPort));
                __builder2.AddComponentParameter(1311, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.Boolean>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _hubEdit.KoristiPort = __value, _hubEdit.KoristiPort))));
                __builder2.AddComponentParameter(1312, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.Boolean>>>(() => _hubEdit.KoristiPort));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1313, "\r\n                                ");
                __builder2.AddMarkupContent(1314, "<label class=\"form-check-label\" for=\"koristiPortCheck\" b-pyne3c7ntj><b b-pyne3c7ntj>Koristi port</b></label>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1315, "\r\n                        ");
                __builder2.OpenElement(1316, "div");
                __builder2.AddAttribute(1317, "class", "col-md-6");
                __builder2.AddAttribute(1318, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1319, "<label class=\"form-label\" b-pyne3c7ntj><b b-pyne3c7ntj>Auto-reconnect (sek)</b></label>\r\n                            ");
                // AutoReconnectDelay as a whole number of seconds. This markup sets no minimum or
                // maximum.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputNumber<System.Int32>>(1320);
                __builder2.AddComponentParameter(1321, "class", "form-control");
                __builder2.AddComponentParameter(1322, "Value", _hubEdit.AutoReconnectDelay);
                __builder2.AddComponentParameter(1323, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _hubEdit.AutoReconnectDelay = __value, _hubEdit.AutoReconnectDelay)));
                __builder2.AddComponentParameter(1324, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Int32>>)(() => _hubEdit.AutoReconnectDelay));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1325, "\r\n\r\n                ");
                __builder2.AddMarkupContent(1326, "<div class=\"modal-footer\" b-pyne3c7ntj><button type=\"submit\" class=\"btn btn-primary\" b-pyne3c7ntj>Sačuvaj</button>\r\n                    <button type=\"button\" class=\"btn btn-secondary\" data-bs-dismiss=\"modal\" b-pyne3c7ntj>Otkaži</button></div>");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(1327, "\r\n\r\n\r\n");
            // Database settings modal bound to _ostaloEdit and saved by SaveOstalo. Like the other
            // modals it renders while hidden, so _ostaloEdit must be non-null on every render.
            __builder.OpenElement(1328, "div");
            __builder.AddAttribute(1329, "class", "modal fade");
            __builder.AddAttribute(1330, "id", "ostaloModal");
            __builder.AddAttribute(1331, "tabindex", "-1");
            __builder.AddAttribute(1332, "aria-labelledby", "ostaloModalLabel");
            __builder.AddAttribute(1333, "aria-hidden", "true");
            __builder.AddAttribute(1334, "b-pyne3c7ntj");
            __builder.OpenElement(1335, "div");
            __builder.AddAttribute(1336, "class", "modal-dialog modal-lg");
            __builder.AddAttribute(1337, "style", "max-width:600px;");
            __builder.AddAttribute(1338, "b-pyne3c7ntj");
            __builder.OpenElement(1339, "div");
            __builder.AddAttribute(1340, "class", "modal-content");
            __builder.AddAttribute(1341, "b-pyne3c7ntj");
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(1342);
            __builder.AddComponentParameter(1343, "Model", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Object>(_ostaloEdit));
            __builder.AddComponentParameter(1344, "OnValidSubmit", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Forms.EditContext>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, SaveOstalo)));
            __builder.AddAttribute(1345, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.AddMarkupContent(1346, "<div class=\"modal-header\" b-pyne3c7ntj><h5 class=\"modal-title\" id=\"ostaloModalLabel\" b-pyne3c7ntj>Izmena podešavanja za bazu podataka</h5>\r\n                    <button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"modal\" aria-label=\"Zatvori\" b-pyne3c7ntj></button></div>\r\n                ");
                __builder2.OpenElement(1347, "div");
                __builder2.AddAttribute(1348, "class", "modal-body");
                __builder2.AddAttribute(1349, "b-pyne3c7ntj");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(1350);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1351, "\r\n                    ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationSummary>(1352);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(1353, "\r\n\r\n                    ");
                __builder2.OpenElement(1354, "div");
                __builder2.AddAttribute(1355, "class", "row mb-3");
                __builder2.AddAttribute(1356, "b-pyne3c7ntj");
                __builder2.OpenElement(1357, "div");
                __builder2.AddAttribute(1358, "class", "col-md-6");
                __builder2.AddAttribute(1359, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1360, "<label class=\"form-label\" b-pyne3c7ntj><b b-pyne3c7ntj>Korisnik</b></label>\r\n                            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(1361);
                __builder2.AddComponentParameter(1362, "class", "form-control");
                __builder2.AddComponentParameter(1363, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_ostaloEdit.DatabaseUsername));
                __builder2.AddComponentParameter(1364, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _ostaloEdit.DatabaseUsername = __value, _ostaloEdit.DatabaseUsername))));
                __builder2.AddComponentParameter(1365, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _ostaloEdit.DatabaseUsername));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1366, "\r\n                        ");
                __builder2.OpenElement(1367, "div");
                __builder2.AddAttribute(1368, "class", "col-md-6");
                __builder2.AddAttribute(1369, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1370, "<label class=\"form-label\" b-pyne3c7ntj><b b-pyne3c7ntj>Port</b></label>\r\n                            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputNumber<System.Int32>>(1371);
                __builder2.AddComponentParameter(1372, "class", "form-control");
                // DatabasePort through InputNumber<int>. Unparsable or empty input leaves the
                // model's value unchanged and shows a parse message in the summary.
                __builder2.AddComponentParameter(1373, "Value", _ostaloEdit.DatabasePort);
                __builder2.AddComponentParameter(1374, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _ostaloEdit.DatabasePort = __value, _ostaloEdit.DatabasePort)));
                __builder2.AddComponentParameter(1375, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<System.Int32>>)(() => _ostaloEdit.DatabasePort));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1376, "\r\n\r\n                    ");
                __builder2.OpenElement(1377, "div");
                __builder2.AddAttribute(1378, "class", "row mb-1");
                __builder2.AddAttribute(1379, "b-pyne3c7ntj");
                __builder2.OpenElement(1380, "div");
                __builder2.AddAttribute(1381, "class", "col-md-6");
                __builder2.AddAttribute(1382, "b-pyne3c7ntj");
                __builder2.AddMarkupContent(1383, "<label class=\"form-label\" b-pyne3c7ntj><b b-pyne3c7ntj>Lozinka</b></label>\r\n                            ");
                // The password box is masked on screen only. The value is bound as plain text to
                // _ostaloEdit.DatabasePassword.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.InputText>(1384);
                __builder2.AddComponentParameter(1385, "type", "password");
                __builder2.AddComponentParameter(1386, "class", "form-control");
                __builder2.AddComponentParameter(1387, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(_ostaloEdit.DatabasePassword));
                __builder2.AddComponentParameter(1388, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _ostaloEdit.DatabasePassword = __value, _ostaloEdit.DatabasePassword))));
                __builder2.AddComponentParameter(1389, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<System.String>>>(() => _ostaloEdit.DatabasePassword));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                // gbak's path, chosen with the file picker (IzaberiGbakFajl); backups run it.
                __builder2.OpenElement(2400, "div");
                __builder2.AddAttribute(2401, "class", "input-group mt-2");
                __builder2.AddMarkupContent(2402, "<span class=\"input-group-text\">gbak</span>");
                // This is a plain input element, not an InputText. It is not bound, the EditForm
                // does not track it, and readonly keeps the user from typing. Its value attribute
                // is redrawn from _ostaloEdit.GbakPath on each render, so the text changes only
                // when that property changes.
                __builder2.OpenElement(2403, "input");
                __builder2.AddAttribute(2404, "class", "form-control");
                __builder2.AddAttribute(2405, "readonly", true);
                __builder2.AddAttribute(2406, "value", _ostaloEdit.GbakPath);
                __builder2.CloseElement();
                __builder2.OpenElement(2407, "button");
                __builder2.AddAttribute(2408, "type", "button");
                __builder2.AddAttribute(2409, "class", "btn btn-primary");
                __builder2.AddAttribute(2410, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, IzaberiGbakFajl));
                __builder2.AddMarkupContent(2411, "<b>...</b>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(1390, "\r\n                ");
                __builder2.AddMarkupContent(1391, "<div class=\"modal-footer\" b-pyne3c7ntj><button type=\"submit\" class=\"btn btn-primary\" b-pyne3c7ntj>Sačuvaj</button>\r\n                    <button type=\"button\" class=\"btn btn-secondary\" data-bs-dismiss=\"modal\" b-pyne3c7ntj>Otkaži</button></div>");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // The delete confirmation is drawn only while _showDeleteConfigConfirm is true. "show
            // d-block" makes it visible without Bootstrap's script, and its own backdrop element
            // follows it. No data-bs-dismiss is set, so the dialog closes only when a handler
            // clears the flag.
            if (_showDeleteConfigConfirm)
            {
                __builder.OpenElement(1392, "div");
                __builder.AddAttribute(1393, "class", "modal fade show d-block");
                __builder.AddAttribute(1394, "tabindex", "-1");
                __builder.AddAttribute(1395, "style", "background:rgba(0,0,0,.55);");
                __builder.AddAttribute(1396, "b-pyne3c7ntj");
                __builder.OpenElement(1397, "div");
                __builder.AddAttribute(1398, "class", "modal-dialog modal-dialog-centered");
                __builder.AddAttribute(1399, "style", "max-width:480px;");
                __builder.AddAttribute(1400, "b-pyne3c7ntj");
                __builder.OpenElement(1401, "div");
                __builder.AddAttribute(1402, "class", "modal-content border-danger");
                __builder.AddAttribute(1403, "b-pyne3c7ntj");
                __builder.OpenElement(1404, "div");
                __builder.AddAttribute(1405, "class", "modal-header bg-danger text-white py-2");
                __builder.AddAttribute(1406, "b-pyne3c7ntj");
                __builder.AddMarkupContent(1407, "<h6 class=\"modal-title m-0\" b-pyne3c7ntj><i class=\"bi bi-exclamation-triangle me-1\" b-pyne3c7ntj></i> Brisanje konfiguracije\r\n                    </h6>\r\n                    ");
                __builder.OpenElement(1408, "button");
                __builder.AddAttribute(1409, "type", "button");
                __builder.AddAttribute(1410, "class", "btn-close btn-close-white");
                // The header close button calls CancelDeleteConfig, the same handler as the
                // footer's cancel button.
                __builder.AddAttribute(1411, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelDeleteConfig));
                __builder.AddAttribute(1412, "b-pyne3c7ntj");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(1413, "\r\n                ");
                __builder.OpenElement(1414, "div");
                __builder.AddAttribute(1415, "class", "modal-body");
                __builder.AddAttribute(1416, "b-pyne3c7ntj");
                __builder.OpenElement(1417, "p");
                __builder.AddAttribute(1418, "class", "small mb-2");
                __builder.AddAttribute(1419, "b-pyne3c7ntj");
                __builder.AddMarkupContent(1420, "\r\n                        Da li ste sigurni da želite da obrišete konfiguraciju:\r\n                        ");
                __builder.OpenElement(1421, "strong");
                __builder.AddAttribute(1422, "b-pyne3c7ntj");
                // Shows _configToDeleteLabel in bold inside the question.
                __builder.AddContent(1423, _configToDeleteLabel);
                __builder.CloseElement();
                __builder.AddMarkupContent(1424, "?\r\n                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(1425, "\r\n                    ");
                __builder.AddMarkupContent(1426, "<div class=\"alert alert-warning small mb-0\" b-pyne3c7ntj><i class=\"bi bi-info-circle me-1\" b-pyne3c7ntj></i>\r\n                        Biće obrisani i povezani backup zapisi i istorija.\r\n                    </div>");
                // The error line shows when _deleteConfigError has text. Null and an empty string
                // both hide it, so the dialog can stay open and show why a delete failed.
                if (!string.IsNullOrEmpty(_deleteConfigError))
                {
                    __builder.OpenElement(1427, "div");
                    __builder.AddAttribute(1428, "class", "alert alert-danger py-1 small mt-2 mb-0");
                    __builder.AddAttribute(1429, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(1430, "<i class=\"bi bi-x-circle me-1\" b-pyne3c7ntj></i>");
                    __builder.AddContent(1431, _deleteConfigError);
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(1432, "\r\n                ");
                __builder.OpenElement(1433, "div");
                __builder.AddAttribute(1434, "class", "modal-footer py-2");
                __builder.AddAttribute(1435, "b-pyne3c7ntj");
                __builder.OpenElement(1436, "button");
                __builder.AddAttribute(1437, "class", "btn btn-danger btn-sm");
                // DeleteConfigConfirmedAsync performs the delete. Both footer buttons are disabled
                // while _deletingConfig is true, which blocks a second confirm or a cancel from
                // the footer during the delete. The spinner shows under the same flag.
                __builder.AddAttribute(1438, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, DeleteConfigConfirmedAsync));
                __builder.AddAttribute(1439, "disabled", _deletingConfig);
                __builder.AddAttribute(1440, "b-pyne3c7ntj");
                if (_deletingConfig)
                {
                    __builder.AddMarkupContent(1441, "<span class=\"spinner-border spinner-border-sm me-1\" b-pyne3c7ntj></span>");
                }
                __builder.AddMarkupContent(1442, "                        Obriši\r\n                    ");
                __builder.CloseElement();
                __builder.AddMarkupContent(1443, "\r\n                    ");
                __builder.OpenElement(1444, "button");
                __builder.AddAttribute(1445, "class", "btn btn-secondary btn-sm");
                __builder.AddAttribute(1446, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelDeleteConfig));
                __builder.AddAttribute(1447, "disabled", _deletingConfig);
                __builder.AddAttribute(1448, "b-pyne3c7ntj");
                __builder.AddMarkupContent(1449, "\r\n                        Otkaži\r\n                    ");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
                // The backdrop is a sibling after the dialog, not a child of it. Its "show" class
                // makes it visible without Bootstrap's script, and it disappears with the dialog
                // when the flag is cleared.
                __builder.AddMarkupContent(1450, "\r\n    <div class=\"modal-backdrop fade show\" b-pyne3c7ntj></div>");
            }
            // The picker overlay is a fixed full-screen layer with z-index 1080, higher than
            // Bootstrap's modal layers, which sit in the 1050s. It therefore stays on top when
            // opened from a "..." button inside the add, edit or database modal.
            if (_pickerVisible)
            {
                __builder.OpenElement(1451, "div");
                __builder.AddAttribute(1452, "class", "bkp-filepicker-overlay");
                __builder.AddAttribute(1453, "style", "position:fixed; inset:0; background:rgba(0,0,0,.5); z-index:1080;");
                __builder.AddAttribute(1454, "b-pyne3c7ntj");
                __builder.OpenElement(1455, "div");
                __builder.AddAttribute(1456, "class", "bkp-filepicker-window");
                __builder.AddAttribute(1457, "style", "background:#fff; width:720px; max-width:95vw; margin:10vh auto; border-radius:6px; padding:10px; box-shadow:0 10px 30px rgba(0,0,0,.35);");
                __builder.AddAttribute(1458, "b-pyne3c7ntj");
                __builder.OpenElement(1459, "div");
                __builder.AddAttribute(1460, "class", "d-flex justify-content-between align-items-center mb-2");
                __builder.AddAttribute(1461, "b-pyne3c7ntj");
                __builder.OpenElement(1462, "strong");
                __builder.AddAttribute(1463, "style", "font-size:.95rem;");
                __builder.AddAttribute(1464, "b-pyne3c7ntj");
                // Heading text from _pickerTitle. The X beside it closes the picker through
                // HidePicker, like the cancel button at the bottom.
                __builder.AddContent(1465, _pickerTitle);
                __builder.CloseElement();
                __builder.AddMarkupContent(1466, "\r\n                ");
                __builder.OpenElement(1467, "button");
                __builder.AddAttribute(1468, "class", "btn btn-sm btn-outline-secondary py-0 px-1");
                __builder.AddAttribute(1469, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HidePicker));
                __builder.AddAttribute(1470, "b-pyne3c7ntj");
                __builder.AddContent(1471, "X");
                __builder.CloseElement();
                __builder.CloseElement();
                // Drive mode lists drives to start from. The other mode lists the contents of
                // _pickerCurrentPath.
                if (_pickerDriveMode)
                {
                    __builder.AddMarkupContent(1472, "<div class=\"mb-2 text-muted\" style=\"font-size:.9rem;\" b-pyne3c7ntj>Izaberite disk:</div>\r\n                ");
                    __builder.OpenElement(1473, "div");
                    __builder.AddAttribute(1474, "class", "d-flex flex-wrap gap-2");
                    __builder.AddAttribute(1475, "b-pyne3c7ntj");
                    // With no drives a note is shown. The loop below then runs over zero items, so
                    // _pickerDrives must be an empty list rather than null.
                    if (_pickerDrives.Count == 0)
                    {
                        __builder.AddMarkupContent(1476, "<div class=\"text-muted\" style=\"font-size:.9rem;\" b-pyne3c7ntj>Nema dostupnih diskova.</div>");
                    }
                    foreach (var d in _pickerDrives)
                    {
                        __builder.OpenElement(1477, "button");
                        __builder.AddAttribute(1478, "class", "btn btn-sm btn-outline-primary");
                        // Each drive button captures its own d and passes d.Root to OpenDrive.
                        __builder.AddAttribute(1479, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OpenDrive(d.Root)));
                        __builder.AddAttribute(1480, "b-pyne3c7ntj");
                        // The button text is the label followed by the root in parentheses. A
                        // drive with Label "System" and Root "C:\" shows "System (C:\)".
                        __builder.AddContent(1481, d.Label);
                        __builder.AddContent(1482, " (");
                        __builder.AddContent(1483, d.Root);
                        __builder.AddContent(1484, ")");
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
                else
                {
                    __builder.OpenElement(1485, "div");
                    __builder.AddAttribute(1486, "class", "d-flex align-items-center justify-content-between mb-2");
                    __builder.AddAttribute(1487, "style", "font-size:.9rem;");
                    __builder.AddAttribute(1488, "b-pyne3c7ntj");
                    __builder.OpenElement(1489, "div");
                    __builder.AddAttribute(1490, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(1491, "<span class=\"text-muted\" b-pyne3c7ntj>Putanja:</span>\r\n                        ");
                    __builder.OpenElement(1492, "code");
                    __builder.AddAttribute(1493, "b-pyne3c7ntj");
                    __builder.AddContent(1494, _pickerCurrentPath);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1495, "\r\n                    ");
                    __builder.OpenElement(1496, "div");
                    __builder.AddAttribute(1497, "class", "d-flex gap-2");
                    __builder.AddAttribute(1498, "b-pyne3c7ntj");
                    __builder.OpenElement(1499, "button");
                    __builder.AddAttribute(1500, "class", "btn btn-sm btn-outline-secondary d-flex align-items-center gap-1");
                    __builder.AddAttribute(1501, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, GoUp));
                    // The up button is disabled while _pickerCanGoUp is false. The Diskovi button
                    // beside it returns to drive mode through ReturnToDrives at any depth.
                    __builder.AddAttribute(1502, "disabled", !_pickerCanGoUp);
                    __builder.AddAttribute(1503, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(1504, "<i class=\"bi bi-arrow-up-square-fill\" b-pyne3c7ntj></i>");
                    __builder.AddMarkupContent(1505, "<span b-pyne3c7ntj>Gore</span>");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1506, "\r\n                        ");
                    __builder.OpenElement(1507, "button");
                    __builder.AddAttribute(1508, "class", "btn btn-sm btn-outline-secondary");
                    __builder.AddAttribute(1509, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ReturnToDrives));
                    __builder.AddAttribute(1510, "b-pyne3c7ntj");
                    __builder.AddContent(1511, "Diskovi");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(1512, "div");
                    // The listing scrolls inside a box capped at half the viewport height. The
                    // sticky header keeps the column titles visible while scrolling.
                    __builder.AddAttribute(1513, "style", "max-height:50vh; overflow:auto; border:1px solid #e5e5e5; border-radius:4px;");
                    __builder.AddAttribute(1514, "b-pyne3c7ntj");
                    __builder.OpenElement(1515, "table");
                    __builder.AddAttribute(1516, "class", "table table-sm mb-0");
                    __builder.AddAttribute(1517, "style", "font-size:.95rem;");
                    __builder.AddAttribute(1518, "b-pyne3c7ntj");
                    __builder.OpenElement(1519, "thead");
                    __builder.AddAttribute(1520, "class", "table-light");
                    __builder.AddAttribute(1521, "style", "position:sticky; top:0;");
                    __builder.AddAttribute(1522, "b-pyne3c7ntj");
                    __builder.OpenElement(1523, "tr");
                    __builder.AddAttribute(1524, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(1525, "<th style=\"width:28px;\" b-pyne3c7ntj></th>\r\n                                ");
                    __builder.AddMarkupContent(1526, "<th b-pyne3c7ntj>Naziv</th>");
                    // The size column header appears only in file mode. Each row below adds a
                    // matching cell under the same condition, so header and rows always have the
                    // same number of columns.
                    if (_pickerSelectsFile)
                    {
                        __builder.AddMarkupContent(1527, "<th style=\"width:110px;\" class=\"text-end\" b-pyne3c7ntj>Veličina</th>");
                    }
                    __builder.AddMarkupContent(1528, "<th style=\"width:70px;\" b-pyne3c7ntj>Tip</th>");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1529, "\r\n                        ");
                    __builder.OpenElement(1530, "tbody");
                    __builder.AddAttribute(1531, "b-pyne3c7ntj");
                    // Folders and files are listed in the order _pickerFsItems holds them; this
                    // markup does no sorting.
                    foreach (var it in _pickerFsItems)
                    {
                        if (it.IsDirectory)
                        {
                            __builder.OpenElement(1532, "tr");
                            __builder.AddAttribute(1533, "b-pyne3c7ntj");
                            __builder.AddMarkupContent(1534, "<td b-pyne3c7ntj>📁</td>\r\n                                    ");
                            __builder.OpenElement(1535, "td");
                            __builder.AddAttribute(1536, "b-pyne3c7ntj");
                            __builder.OpenElement(1537, "button");
                            __builder.AddAttribute(1538, "class", "btn btn-link p-0");
                            __builder.AddAttribute(1539, "style", "font-size:.9rem;");
                            // Clicking a folder name calls OpenDir with that entry's FullPath,
                            // captured per iteration.
                            __builder.AddAttribute(1540, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => OpenDir(it.FullPath)));
                            __builder.AddAttribute(1541, "b-pyne3c7ntj");
                            __builder.AddContent(1542, it.Name);
                            __builder.CloseElement();
                            __builder.CloseElement();
                            // Folders get a dash in the size column so their cells line up with
                            // the file rows.
                            if (_pickerSelectsFile)
                            {
                                __builder.AddMarkupContent(1543, "<td class=\"text-end text-muted\" b-pyne3c7ntj>—</td>");
                            }
                            __builder.AddMarkupContent(1544, "<td b-pyne3c7ntj><span class=\"text-muted\" b-pyne3c7ntj>folder</span></td>");
                            __builder.CloseElement();
                        }
                        else
                        {
                            // The pending file is matched without regard to case. A pending
                            // "C:\Tools\Gbak.exe" highlights the row whose FullPath is
                            // "c:\tools\GBAK.EXE".
                            var isSel = string.Equals(_pickerPendingFile, it.FullPath, StringComparison.OrdinalIgnoreCase);
                            __builder.OpenElement(1545, "tr");
                            __builder.AddAttribute(1546, "class", isSel ? "table-primary" : string.Empty);
                            // The whole file row is clickable and calls SelectFile with the row's
                            // path. The choice is confirmed by the button at the bottom. The click
                            // handler is also attached to file rows shown in folder mode.
                            __builder.AddAttribute(1547, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SelectFile(it.FullPath)));
                            __builder.AddAttribute(1548, "style", "cursor:pointer;");
                            __builder.AddAttribute(1549, "b-pyne3c7ntj");
                            __builder.AddMarkupContent(1550, "<td b-pyne3c7ntj>📄</td>\r\n                                    ");
                            __builder.OpenElement(1551, "td");
                            __builder.AddAttribute(1552, "b-pyne3c7ntj");
                            __builder.AddContent(1553, it.Name);
                            __builder.CloseElement();
                            if (_pickerSelectsFile)
                            {
                                __builder.OpenElement(1554, "td");
                                __builder.AddAttribute(1555, "class", "text-end");
                                __builder.AddAttribute(1556, "b-pyne3c7ntj");
                                __builder.OpenElement(1557, "span");
                                __builder.AddAttribute(1558, "class", "text-muted");
                                __builder.AddAttribute(1559, "b-pyne3c7ntj");
                                // A null Length is passed to FormatSize as 0.
                                __builder.AddContent(1560, FormatSize(it.Length ?? 0));
                                __builder.CloseElement();
                                __builder.CloseElement();
                            }
                            __builder.AddMarkupContent(1561, "<td b-pyne3c7ntj><span class=\"text-muted\" b-pyne3c7ntj>fajl</span></td>");
                            __builder.CloseElement();
                        }
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.OpenElement(1562, "div");
                    __builder.AddAttribute(1563, "class", "d-flex justify-content-end gap-2 mt-2");
                    __builder.AddAttribute(1564, "b-pyne3c7ntj");
                    // In file mode, the confirm button calls ConfirmFileSelection and stays
                    // disabled until _pickerPendingFile has text.
                    if (_pickerSelectsFile)
                    {
                        __builder.OpenElement(1565, "button");
                        __builder.AddAttribute(1566, "class", "btn btn-sm btn-success");
                        __builder.AddAttribute(1567, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ConfirmFileSelection));
                        __builder.AddAttribute(1568, "disabled", string.IsNullOrWhiteSpace(_pickerPendingFile));
                        __builder.AddAttribute(1569, "b-pyne3c7ntj");
                        __builder.AddContent(1570, "Izaberi");
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenElement(1571, "button");
                        __builder.AddAttribute(1572, "class", "btn btn-sm btn-success");
                        __builder.AddAttribute(1573, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ConfirmFolderSelection));
                        // In folder mode, the confirm button takes the folder currently shown and
                        // is disabled while _pickerCurrentPath is blank.
                        __builder.AddAttribute(1574, "disabled", string.IsNullOrWhiteSpace(_pickerCurrentPath));
                        __builder.AddAttribute(1575, "b-pyne3c7ntj");
                        __builder.AddContent(1576, "Izaberi ovaj folder");
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(1577, "button");
                    __builder.AddAttribute(1578, "class", "btn btn-sm btn-secondary");
                    // Cancel closes the picker through HidePicker without confirming anything.
                    __builder.AddAttribute(1579, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HidePicker));
                    __builder.AddAttribute(1580, "b-pyne3c7ntj");
                    __builder.AddMarkupContent(1581, "Otkaži");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Page styles as one inline style element. The selectors are plain class names, so
            // they apply to any matching element on the page. The rules carry page behaviour:
            // .cfg-actions stays fully transparent until its card is hovered, yet the buttons
            // remain clickable and focusable. .config-card.active, .status-dot.active and the hub
            // dot variants depend on the class strings built above. The badge-ftp-* rules cover
            // only four encryption classes, and .bkm-status-dot.ok and .warn colour the tab dots.
            __builder.AddMarkupContent(1582, @"<style b-pyne3c7ntj>
    /* (styles unchanged) */
    .config-card {
        border: 1px solid #e5e7eb;
        border-radius: 8px;
        padding: .75rem .9rem;
        position: relative;
        background: #fff;
        transition: box-shadow .15s, border-color .15s, background .15s;
    }

        .config-card:hover {
            box-shadow: 0 4px 14px rgba(0,0,0,.08);
            border-color: #d0d7df;
        }

        .config-card.active {
            border: 1px solid #0d6efd;
            background: linear-gradient(135deg,#0d6efd0d,#0d6efd12);
        }

        .config-card .cfg-actions {
            opacity: 0;
            transition: opacity .15s;
        }

        .config-card:hover .cfg-actions {
            opacity: 1;
        }

    .status-dot {
        width: 10px;
        height: 10px;
        border-radius: 50%;
        display: inline-block;
        margin-right: 6px;
        background: #6c757d;
    }

        .status-dot.active {
            background: #2ecc71;
            box-shadow: 0 0 0 4px #2ecc711a;
        }

    .badge-ak {
        background: #2ecc71;
        font-weight: 500;
    }

    .path-small {
        font-size: .7rem;
        line-height: 1.1rem;
    }

    .empty-config-state {
        border: 1px dashed #cdd3d9;
    }

    .ftp-card .status-dot.ftp {
        background: linear-gradient(135deg,#6366f1,#3b82f6);
        box-shadow: 0 0 0 4px #3b82f614;
    }

    .badge-ftp-none, .badge-ftp-implicit, .badge-ftp-explicit, .badge-ftp-sftp {
        font-weight: 500;
        font-size: .6rem;
        letter-spacing: .3px;
    }

    .badge-ftp-none {
        background: #adb5bd;
        color: #fff;
    }

    .badge-ftp-implicit {
        background: #0d6efd;
        color: #fff;
    }

    .badge-ftp-explicit {
        background: #198754;
        color: #fff;
    }

    .badge-ftp-sftp {
        background: #6f42c1;
        color: #fff;
    }

    .hub-card {
        background: #fff;
        border: 1px solid #e5e7eb;
        border-radius: 10px;
        box-shadow: 0 2px 6px rgba(0,0,0,.05);
    }

        .hub-card:hover {
            border-color: #d0dae3;
            box-shadow: 0 4px 14px rgba(0,0,0,.08);
        }

        .hub-card .status-dot.hub.active {
            background: linear-gradient(135deg,#16a34a,#22c55e);
            box-shadow: 0 0 0 2px #16a34a22;
        }

        .hub-card .status-dot.hub {
            background: #adb5bd;
        }

    .chip {
        display: inline-flex;
        align-items: center;
        background: #f1f5f9;
        color: #334155;
        font-size: .65rem;
        font-weight: 600;
        border-radius: 20px;
        padding: 4px 10px;
        line-height: 1;
        letter-spacing: .4px;
        text-transform: uppercase;
    }

    .chip-ok {
        background: #e0fce9;
        color: #166534;
    }

    .chip-warn {
        background: #fff2cc;
        color: #b45309;
    }

    .chip-port {
        background: #e0f2fe;
        color: #075985;
    }

    .chip-retry {
        background: #f3e8ff;
        color: #6b21a8;
    }

    .hub-field label {
        font-size: .6rem;
        text-transform: uppercase;
        letter-spacing: .6px;
        margin: 0;
    }

    .hub-field .value {
        font-size: .8rem;
        font-weight: 600;
        color: var(--pozadina);
        word-break: break-all;
    }

    .hub-grid code {
        background: #f1f5f9;
        padding: 2px 6px;
        border-radius: 4px;
    }

    .hub-card .btn-outline-secondary[disabled] {
        opacity: .55;
    }

    .hub-card .text-danger, .hub-card .text-success {
        font-weight: 600;
    }

    .ostalo-card {
    }

    .bkm-tabs {
        border-bottom: 1px solid #d9e1e8;
        gap: .35rem;
        flex-wrap: wrap;
    }

        .bkm-tabs .nav-link {
            position: relative;
            padding: .55rem .95rem;
            border: 1px solid transparent;
            border-radius: 8px 8px 0 0;
            font-size: .72rem;
            font-weight: 600;
            letter-spacing: .5px;
            text-transform: uppercase;
            display: flex;
            align-items: center;
            gap: .5rem;
            color: #44505f;
            background: linear-gradient(#f5f7fa,#eef2f6);
            transition: background .18s, border-color .18s, color .18s;
        }

            .bkm-tabs .nav-link:hover {
                color: #203247;
                background: linear-gradient(#f9fbfd,#e9eff4);
            }

            .bkm-tabs .nav-link.active {
                color: #10395f;
                background: #ffffff;
                border-color: #d9e1e8 #d9e1e8 #ffffff;
                box-shadow: 0 2px 4px -2px rgba(0,0,0,.15);
            }

    .bkm-tab-icon {
        font-size: 1rem;
        line-height: 1;
        opacity: .9;
    }

    .bkm-tab-badge {
        background: #10395f;
        color: #fff;
        font-size: .62rem;
        padding: 2px 6px;
        line-height: 1;
        border-radius: 12px;
        font-weight: 600;
        box-shadow: 0 0 0 1px #fff;
    }

    .bkm-status-dot {
        width: 10px;
        height: 10px;
        border-radius: 50%;
        position: relative;
        box-shadow: 0 0 0 2px #fff;
    }

        .bkm-status-dot.ok {
            background: linear-gradient(135deg,#16a34a,#22c55e);
            box-shadow: 0 0 0 2px #fff, 0 0 0 4px #16a34a22;
        }

        .bkm-status-dot.warn {
            background: linear-gradient(135deg,#f59e0b,#fbbf24);
            box-shadow: 0 0 0 2px #fff, 0 0 0 4px #f59e0b22;
        }

    .bkm-mini-note {
        font-size: .55rem;
        background: #e8f9ef;
        padding: 2px 4px;
        border-radius: 4px;
        font-weight: 600;
        line-height: 1;
    }
</style>");
        }
    }
}
