/*
 * Signs the current user out of the Globalne.AuthScheme scheme as soon as the page initializes,
 * then sends the browser to "/". Until then it shows only a short placeholder text.
 */
using BackupMonitor.Data.Services;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Models;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using System.Security.Claims;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;

namespace BackupMonitor.Service.Components.Pages.Account
{
    [Route("/logout")]
    public class LogoutPage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }



        [Inject] private SignalRHubService signalRHubService { get; set; }
        [Inject] private IEncryptionService EncryptionService { get; set; }
        [Inject] private DebugModeService DebugModeService { get; set; }
        [Inject] private IConfigurationService ConfigurationService { get; set; }
        [Inject] private IFtpService FtpService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }


        /// <summary>
        /// The sign-out writes to this HttpContext. If it is null, the call throws and the catch
        /// below handles it.
        /// </summary>
        [CascadingParameter]
        public HttpContext? Context { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<p>Logout...</p>");
        }
       
        /// <summary>
        /// Both paths navigate to "/" with replace set, so /logout does not stay in the browser
        /// history. A failed sign-out is written to the console, and the user still lands on "/".
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                await Context.SignOutAsync(Globalne.AuthScheme);
                NavManager.NavigateTo("/", forceLoad: false, replace: true);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                NavManager.NavigateTo("/", forceLoad: false, replace: true);
            }
        }
    }
}
