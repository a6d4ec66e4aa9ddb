/*
 * Supplies the page shell for pages that name it as their layout. The routed page's Body goes
 * inside div.page > main > article.content, and the standard Blazor error banner is added after
 * the shell.
 */
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Models;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Forms;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;

namespace BackupMonitor.Service.Components.Layout
{
    public class LoginLayout : LayoutComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }



        [Inject] private SignalRHubService signalRHubService { get; set; }
        [Inject] private IEncryptionService EncryptionService { get; set; }
        [Inject] private DebugModeService DebugModeService { get; set; }
        [Inject] private IConfigurationService ConfigurationService { get; set; }
        [Inject] private IFtpService FtpService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }

        /// <summary>
        /// The client-side Blazor script looks for an element with id blazor-error-ui and shows it
        /// on an unhandled error. The "." link reloads the current page, and the dismiss span hides
        /// the banner again.
        /// </summary>
        private const string ErrorUiMarkup =
            "<div id=\"blazor-error-ui\" data-nosnippet>\r\n    An unhandled error has occurred.\r\n    <a href=\".\" class=\"reload\">Reload</a>\r\n    <span class=\"dismiss\">🗙</span></div>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            builder.OpenElement(2, "main");
            builder.OpenElement(3, "article");
            builder.AddAttribute(4, "class", "content");
            // Body is the render fragment of the page that uses this layout, so each login-page
            // render lands here.
            builder.AddContent(5, Body);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The closing calls come first, so the banner is a sibling of div.page rather than
            // nested in the article.
            builder.AddMarkupContent(6, ErrorUiMarkup);
        }
    }
}
