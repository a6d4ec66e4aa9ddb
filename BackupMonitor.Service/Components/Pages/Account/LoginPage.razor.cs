/*
 * Renders the login form and signs a user in under the scheme named by Globalne.AuthScheme. On
 * submit, EditForm calls LogInAsync, which finds the user by name and checks the password against
 * either a stored hash or an encrypted value. It rewrites an encrypted value as a hash, signs in
 * through the cascaded HttpContext, and navigates to a return URL that GetLocalReturnUrl keeps
 * inside the app's base URI. Posted values reach Input through form binding under the name
 * loginForm. A short delay after the first render turns on a fade-in class.
 */
using BackupMonitor.Data.Services;
using BackupMonitor.Data.Utils;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using BackupMonitor.Service.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Security.Claims;

namespace BackupMonitor.Service.Components.Pages.Account
{
    [Route("/login")]
    [Layout(typeof(BackupMonitor.Service.Components.Layout.LoginLayout))]
    public class LoginPage : ComponentBase
    {
        [Inject] private IEncryptionService EncryptionService { get; set; } = default!;
        [Inject] private AppDbContext DbContext { get; set; } = default!;
        [Inject] private IJSRuntime JS { get; set; }



        [Inject] private SignalRHubService signalRHubService { get; set; }
        [Inject] private DebugModeService DebugModeService { get; set; }
        [Inject] private IConfigurationService ConfigurationService { get; set; }
        [Inject] private IFtpService FtpService { get; set; }
        [Inject] private NavigationManager NavManager { get; set; }


        /// <summary>
        /// HttpContext is cascaded only when the page runs against a live HTTP request. LogInAsync
        /// calls SignInAsync on it directly, so sign-in needs that request.
        /// </summary>
        [CascadingParameter]
        public HttpContext? Context { get; set; }

        private const string LoginForm = "loginForm";
        /// <summary>
        /// This FormName must equal the EditForm's FormName parameter, or the posted fields are not
        /// bound into Input. The initializer assigns the required members so the property can be
        /// created before any post arrives.
        /// </summary>
        [SupplyParameterFromForm(FormName = LoginForm)]
        public LoginModel Input { get; set; } = new()
        {
            Korisnik = null,
            Lozinka = null,
            ZapamtiMe = false
        };
        /// <summary>
        /// Starts false and is set once the first-render delay ends. It only decides whether the
        /// card gets the fade-in class.
        /// </summary>
        private bool isLoaded = false;
        private bool IsSubmitting = false;

        /// <summary>
        /// Read from the ReturnUrl query string parameter and defaulting to "/". It is used only
        /// after GetLocalReturnUrl has checked it.
        /// </summary>
        [SupplyParameterFromQuery]
        public string? ReturnUrl { get; set; } = "/";

        /// <summary>
        /// Set by LogInAsync when the user is not found or the password is wrong. The error box is
        /// drawn only while it is non-empty.
        /// </summary>
        public string? ErrorMessage;

        /// <summary>
        /// A scoped-CSS attribute written onto every element and markup string of this page. The
        /// page's scoped styles match only elements that carry it.
        /// </summary>
        private const string CssScope = "b-3n3mzbkedz";

        /// <summary>
        /// Kept as one raw markup string. Each element inside it carries the scope attribute by
        /// hand so the scoped styles still apply.
        /// </summary>
        private const string LogoMarkup =
            "<div class=\"text-center mb-4\" " + CssScope + "><div style=\"background-color: #0078d4; height: 100px; width:360px; display: flex; justify-content: center; align-items: center; border-radius: 0.5rem 0.5rem 0.5rem 0.5rem;\" " + CssScope + "><img src=\"/images/bm.svg\" width=\"140\" style=\"display: block; margin: 0 auto;\" " + CssScope + "></div></div>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Prijava")));
            builder.CloseComponent();

            builder.OpenComponent<EditForm>(3);
            builder.AddComponentParameter(4, "Model", Input);
            // EditForm calls LogInAsync only when its EditContext reports the model as valid.
            builder.AddComponentParameter(5, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, LogInAsync));
            builder.AddComponentParameter(6, "FormName", LoginForm);
            // The lambda ignores the EditContext it receives and returns the BuildFormContent
            // method group as the form's content.
            builder.AddAttribute(7, "ChildContent", (RenderFragment<EditContext>)(editContext => BuildFormContent));
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "login-container d-flex justify-content-center align-items-center");
            builder.AddAttribute(2, "style", "min-height: 100vh;");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            // Before the first-render delay completes the class list ends in an empty string.
            // After it, "fade-in" is appended.
            builder.AddAttribute(5, "class", "login-form card shadow p-4 " + (isLoaded ? "fade-in" : ""));
            builder.AddAttribute(6, "style", "max-width: 400px; width: 100%;");
            builder.AddAttribute(7, CssScope);
            builder.AddMarkupContent(8, LogoMarkup);

            // Korisnik
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "mb-3");
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, $"<label for=\"username\" class=\"form-label\" {CssScope}>Korisnik</label>");
            builder.OpenComponent<InputText>(13);
            builder.AddComponentParameter(14, "id", "username");
            builder.AddComponentParameter(15, "class", "form-control");
            builder.AddComponentParameter(16, "autocomplete", "username");
            builder.AddComponentParameter(17, "required", true);
            builder.AddComponentParameter(18, "Value", Input.Korisnik);
            // ValueChanged writes each edit back into Input. ValueExpression names the same field,
            // so the ValidationMessage below can find its messages in the EditContext.
            builder.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Input.Korisnik = value));
            builder.AddComponentParameter(20, "ValueExpression", (Expression<Func<string>>)(() => Input.Korisnik));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(21);
            builder.AddComponentParameter(22, "For", (Expression<Func<string>>)(() => Input.Korisnik));
            builder.AddComponentParameter(23, "class", "text-danger");
            builder.CloseComponent();
            builder.CloseElement();

            // Lozinka
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "mb-3");
            builder.AddAttribute(26, CssScope);
            builder.AddMarkupContent(27, $"<label for=\"password\" class=\"form-label\" {CssScope}>Lozinka</label>");
            builder.OpenComponent<InputText>(28);
            builder.AddComponentParameter(29, "id", "password");
            builder.AddComponentParameter(30, "type", "password");
            builder.AddComponentParameter(31, "class", "form-control");
            builder.AddComponentParameter(32, "autocomplete", "current-password");
            builder.AddComponentParameter(33, "required", true);
            builder.AddComponentParameter(34, "Value", Input.Lozinka);
            builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Input.Lozinka = value));
            builder.AddComponentParameter(36, "ValueExpression", (Expression<Func<string>>)(() => Input.Lozinka));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(37);
            builder.AddComponentParameter(38, "For", (Expression<Func<string>>)(() => Input.Lozinka));
            builder.AddComponentParameter(39, "class", "text-danger");
            builder.CloseComponent();
            builder.CloseElement();

            // Zapamti me
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "form-check mb-3");
            builder.AddAttribute(42, CssScope);
            builder.OpenComponent<InputCheckbox>(43);
            builder.AddComponentParameter(44, "id", "zapamtiMe");
            builder.AddComponentParameter(45, "class", "form-check-input");
            builder.AddComponentParameter(46, "Value", Input.ZapamtiMe);
            builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => Input.ZapamtiMe = value));
            builder.AddComponentParameter(48, "ValueExpression", (Expression<Func<bool>>)(() => Input.ZapamtiMe));
            builder.CloseComponent();
            builder.AddMarkupContent(49, $"<label class=\"form-check-label\" for=\"zapamtiMe\" {CssScope}>Zapamti me</label>");
            builder.CloseElement();

            builder.OpenElement(50, "button");
            builder.AddAttribute(51, "type", "submit");
            builder.AddAttribute(52, "class", "btn btn-primary w-100");
            // The button's disabled state and its label below both follow IsSubmitting.
            builder.AddAttribute(53, "disabled", IsSubmitting);
            builder.AddAttribute(54, CssScope);
            if (IsSubmitting)
            {
                builder.AddMarkupContent(55, $"<span {CssScope}>🔄 Prijavljivanje...</span>");
            }
            else
            {
                builder.AddMarkupContent(56, $"<span {CssScope}>Prijavi me</span>");
            }
            builder.CloseElement();

            if (!string.IsNullOrEmpty(ErrorMessage))
            {
                builder.OpenElement(57, "div");
                builder.AddAttribute(58, "class", "text-danger mt-3 p-2 bg-danger-subtle border border-danger rounded");
                builder.AddAttribute(59, CssScope);
                builder.AddContent(60, ErrorMessage);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        private async Task LogInAsync()
        {
            // The lookup runs synchronously in the database, so the database's comparison rules
            // decide case handling. With no match the method stops with an error and never signs
            // in.
            var user = DbContext.Users.FirstOrDefault(x => x.Username == Input.Korisnik);
            if (user == null)
            {
                ErrorMessage = "Pogrešno korisničko ime!";
                return;
            }

            // Passwords are kept as salted PBKDF2 hashes. One still kept encrypted, by a database
            // made before, is checked by decrypting it and is then stored as a hash.
            var hasher = new PasswordHasher();
            // A semicolon in the stored value is taken as the mark of the hash format. Any value
            // without one is checked through EncryptionService.Decrypt instead.
            bool hashed = user.Password.Contains(';');

            // The conditional picks one check. For a stored value with a semicolon, a false result
            // from hasher.Verify fails the login. For one without, a decrypted value that differs
            // from the typed password fails it.
            if (hashed ? !hasher.Verify(user.Password, Input.Lozinka) : EncryptionService.Decrypt(user.Password) != Input.Lozinka)
            {
                ErrorMessage = "Pogrešna lozinka!";
                return;
            }

            // The rewrite happens only after the old check has passed. It saves a hash of the
            // typed password, so the next login takes the hash branch.
            if (!hashed)
            {
                user.Password = hasher.Hash(Input.Lozinka);
                await DbContext.SaveChangesAsync();
            }

            var claims = new List<Claim>
            {
                new Claim(ClaimTypes.Name, user.Username),
                new Claim(ClaimTypes.Role, user.Role),
            };

            // Passing a non-empty authentication type makes the identity report IsAuthenticated as
            // true.
            var claimsIdentity = new ClaimsIdentity(claims, Globalne.AuthScheme);
            var claimsPrincipal = new ClaimsPrincipal(claimsIdentity);

            // The sign-in handler is asked for a persistent session only when "Zapamti me" was
            // ticked.
            var authProperties = new AuthenticationProperties
            {
                IsPersistent = Input.ZapamtiMe
            };

            // The sign-in must finish before navigating, because it writes the authentication
            // result into this request's response.
            await Context.SignInAsync(Globalne.AuthScheme, claimsPrincipal, authProperties);

            NavManager.NavigateTo(GetLocalReturnUrl(), forceLoad: false, replace: false);
        }

        /// <summary>
        /// Resolves ReturnUrl against the app's base URI and keeps it only if it stays under that
        /// base. A relative value such as "jobs/1" resolves under the base and is returned as the
        /// full absolute URI. An absolute URI on another host, or a "../" path that leaves the base
        /// path, fails IsBaseOf and yields "/".
        /// </summary>
        private string GetLocalReturnUrl()
        {
            if (string.IsNullOrEmpty(ReturnUrl))
            {
                return "/";
            }

            // A value that cannot form a URI with the base also falls back to "/".
            if (!Uri.TryCreate(new Uri(NavManager.BaseUri), ReturnUrl, out var target))
            {
                return "/";
            }

            return new Uri(NavManager.BaseUri).IsBaseOf(target) ? target.ToString() : "/";
        }


        /// <summary>
        /// The form model: user name, password and the "remember me" flag that becomes
        /// IsPersistent.
        /// </summary>
        public class LoginModel
        {
            public required string Korisnik { get; set; }
            public required string Lozinka { get; set; }
            public bool ZapamtiMe { get; set; }
        }
        /// <summary>
        /// On the first render only, the page waits 100 ms, sets isLoaded and renders again. This
        /// way the fade-in class appears in a later render than the first one.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await Task.Delay(100);
                isLoaded = true;
                StateHasChanged();
            }
        }
    }
}
