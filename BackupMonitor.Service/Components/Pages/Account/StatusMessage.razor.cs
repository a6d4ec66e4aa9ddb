/*
 * Shows a one-time status alert. The text comes from the Message parameter, or else from the
 * Identity.StatusMessage request cookie, which is deleted once read so it appears only once.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Http;
using Microsoft.JSInterop;

namespace BackupMonitor.Service.Components.Pages.Account
{
    public class StatusMessage : ComponentBase
    {
        [Inject] private IJSRuntime JS { get; set; }



        [Inject] private SignalRHubService signalRHubService { get; set; }
        [Inject] private BackupMonitor.Service.Interfaces.IEncryptionService EncryptionService { get; set; }
        [Inject] private BackupMonitor.Data.Services.DebugModeService DebugModeService { get; set; }
        [Inject] private BackupMonitor.Service.Interfaces.IConfigurationService ConfigurationService { get; set; }
        [Inject] private BackupMonitor.Service.Interfaces.IFtpService FtpService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }

        [Parameter] public string? Message { get; set; }
        [CascadingParameter] private HttpContext HttpContext { get; set; } = default!;
        private string? messageFromCookie;

        /// <summary>
        /// A non-null Message parameter wins over the cookie text.
        /// </summary>
        private string? DisplayMessage => Message ?? messageFromCookie;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is rendered when neither source holds text.
            if (string.IsNullOrEmpty(DisplayMessage))
            {
                return;
            }

            // Text beginning with "Error" (case-sensitive) gets the danger style, and anything
            // else gets success.
            var statusClass = DisplayMessage.StartsWith("Error") ? "danger" : "success";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "alert alert-" + statusClass);
            builder.AddAttribute(2, "role", "alert");
            builder.AddContent(3, DisplayMessage);
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // The cookie is read once, during initialization, from the current request. Deleting
            // it adds an expiring cookie to the response, so it is only the next request that no
            // longer sends it.
            messageFromCookie = HttpContext.Request.Cookies["Identity.StatusMessage"];

            if (messageFromCookie is not null)
            {
                HttpContext.Response.Cookies.Delete("Identity.StatusMessage");
            }
        }
    }
}
