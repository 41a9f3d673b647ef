/*
 * Renders a sign-in page that shows either a credential form or a link to a browser redirect
 * endpoint, depending on whether the injected session supports credential sign-in. On
 * initialisation it subscribes to the session's Changed event, waits for the session to start,
 * pre-fills the username from the session's suggestion and leaves for /organisations if already
 * signed in. Submitting the form passes the trimmed username, the password and the remember flag
 * to the session, clears the password and navigates on success. Each session change re-applies the
 * suggested username and schedules a re-render, and Dispose removes the subscription.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Services;

namespace NorraRel.Pages;

[Route("/login")]
public class Login : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute to every element and also written by hand inside the static
    /// markup strings; Blazor CSS isolation selects on such attributes, so changing it in only one
    /// place would leave part of the page unstyled.
    /// </summary>
    private const string ScopeAttribute = "b-ovqk1bb29k";

    /// <summary>
    /// These three fields hold the form state, written by the onchange binders below and read again
    /// on every render.
    /// </summary>
    private string username = string.Empty;
    private string password = string.Empty;
    /// <summary>
    /// Starts true, so the checkbox renders checked until the user clears it.
    /// </summary>
    private bool rememberUsername = true;

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    /// <summary>
    /// Keeps the razor markup readable while still allowing the workspace to
    /// target a standalone login route in either Blazor Web App or WASM hosts.
    /// </summary>
    private string BrowserSignInUrl =>
        $"/auth/signin?returnUrl={Uri.EscapeDataString("/organisations")}";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The integer arguments are sequence numbers that the renderer's diff uses to match frames
        // between renders, so each must stay a fixed literal tied to its source position.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Sign In")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "login-shell");
        builder.AddAttribute(6, ScopeAttribute);

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "login-panel");
        builder.AddAttribute(9, ScopeAttribute);
        builder.AddMarkupContent(10, "<div class=\"login-kicker\" b-ovqk1bb29k>Workspace Sign In</div>\n        ");
        builder.AddMarkupContent(11, "<h1 b-ovqk1bb29k>Sign in to NorraRel</h1>\n        ");
        builder.AddMarkupContent(12, "<p class=\"login-copy\" b-ovqk1bb29k>\n            The shared workspace delegates sign-in to the current host, so each app can provide the session and\n            transport model that suits its architecture.\n        </p>");

        // Re-evaluated on every render, so the form and the redirect link swap if the session's
        // capability changes.
        if (WorkspaceSession.SupportsCredentialSignIn)
        {
            builder.OpenComponent<EditForm>(13);
            builder.AddComponentParameter(14, "class", "login-form");
            // The component itself is the form model; OnSubmit (rather than OnValidSubmit) runs
            // the handler without any validation step.
            builder.AddComponentParameter(15, "Model", this);
            builder.AddComponentParameter(16, "OnSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSignInAsync));
            builder.AddAttribute(17, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenElement(18, "div");
                formBuilder.AddAttribute(19, "class", "login-field");
                formBuilder.AddAttribute(20, ScopeAttribute);
                formBuilder.AddMarkupContent(21, "<label for=\"username\" b-ovqk1bb29k>Username</label>\n                    ");
                formBuilder.OpenElement(22, "input");
                formBuilder.AddAttribute(23, "id", "username");
                formBuilder.AddAttribute(24, "autocomplete", "username");
                // Inputs and the button are disabled while the session reports busy; the value
                // refreshes when HandleChanged triggers a render.
                formBuilder.AddAttribute(25, "disabled", WorkspaceSession.IsBusy);
                formBuilder.AddAttribute(26, "value", BindConverter.FormatValue(username));
                // The binder copies the input's text into the field on the change event, not on
                // each keystroke, and SetUpdatesAttributeName tells the renderer that this event
                // updates the value attribute.
                formBuilder.AddAttribute(27, "onchange", EventCallback.Factory.CreateBinder(this, value => username = value, username));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.AddAttribute(28, ScopeAttribute);
                formBuilder.CloseElement();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(29, "\n\n                ");

                formBuilder.OpenElement(30, "div");
                formBuilder.AddAttribute(31, "class", "login-field");
                formBuilder.AddAttribute(32, ScopeAttribute);
                formBuilder.AddMarkupContent(33, "<label for=\"password\" b-ovqk1bb29k>Password</label>\n                    ");
                formBuilder.OpenElement(34, "input");
                formBuilder.AddAttribute(35, "id", "password");
                formBuilder.AddAttribute(36, "type", "password");
                formBuilder.AddAttribute(37, "autocomplete", "current-password");
                formBuilder.AddAttribute(38, "disabled", WorkspaceSession.IsBusy);
                formBuilder.AddAttribute(39, "value", BindConverter.FormatValue(password));
                formBuilder.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, value => password = value, password));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.AddAttribute(41, ScopeAttribute);
                formBuilder.CloseElement();
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(42, "\n\n                ");

                formBuilder.OpenElement(43, "label");
                formBuilder.AddAttribute(44, "class", "login-checkbox");
                formBuilder.AddAttribute(45, ScopeAttribute);
                formBuilder.OpenElement(46, "input");
                formBuilder.AddAttribute(47, "type", "checkbox");
                formBuilder.AddAttribute(48, "disabled", WorkspaceSession.IsBusy);
                // Same binding pattern as the text inputs, but on "checked", with the binder
                // converting the browser value back to bool.
                formBuilder.AddAttribute(49, "checked", BindConverter.FormatValue(rememberUsername));
                formBuilder.AddAttribute(50, "onchange", EventCallback.Factory.CreateBinder(this, value => rememberUsername = value, rememberUsername));
                formBuilder.SetUpdatesAttributeName("checked");
                formBuilder.AddAttribute(51, ScopeAttribute);
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(52, "\n                    Remember username for next time\n                ");
                formBuilder.CloseElement();
                formBuilder.AddMarkupContent(53, "\n\n                ");

                formBuilder.OpenElement(54, "button");
                formBuilder.AddAttribute(55, "class", "login-button");
                formBuilder.AddAttribute(56, "disabled", WorkspaceSession.IsBusy);
                formBuilder.AddAttribute(57, "type", "submit");
                formBuilder.AddAttribute(58, ScopeAttribute);
                formBuilder.AddContent(59, WorkspaceSession.IsBusy ? "Signing in..." : "Sign In");
                formBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "login-form");
            builder.AddAttribute(62, ScopeAttribute);
            // Redirect path: the component collects no credentials here and only links to
            // BrowserSignInUrl.
            builder.AddMarkupContent(63, "<p class=\"login-copy\" b-ovqk1bb29k>\n                    This host uses the browser redirect flow. Continue to the Talredex sign-in page and return here once\n                    the web session is established.\n                </p>\n                ");
            builder.OpenElement(64, "a");
            builder.AddAttribute(65, "class", "login-button");
            builder.AddAttribute(66, "href", BrowserSignInUrl);
            builder.AddAttribute(67, ScopeAttribute);
            builder.AddContent(68, "Continue To Sign In");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(69, "p");
        builder.AddAttribute(70, "class", "login-message");
        builder.AddAttribute(71, ScopeAttribute);
        // Shown under both branches, so session messages appear whichever sign-in mode is active.
        builder.AddContent(72, WorkspaceSession.StatusMessage);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // Subscribing before awaiting startup lets changes raised during startup reach
        // HandleChanged.
        WorkspaceSession.Changed += HandleChanged;
        await WorkspaceSession.EnsureStartedAsync();
        // Runs after startup so that any username the session restored is available.
        ApplySuggestedUsername();

        if (WorkspaceSession.IsSignedIn)
        {
            // replace: true swaps out the history entry, so Back does not return to the login
            // page.
            Navigation.NavigateTo("/organisations", forceLoad: false, replace: true);
        }
    }

    private async Task HandleSignInAsync()
    {
        // Only the username is trimmed; for example "  user1 " is sent as "user1", while the
        // password goes through exactly as typed.
        var result = await WorkspaceSession.SignInAsync(
            username.Trim(),
            password,
            rememberUsername);

        // Cleared whether or not sign-in succeeded, so a failed attempt needs the password
        // re-entered; the automatic re-render after the event handler empties the field.
        password = string.Empty;

        if (result.Success)
        {
            Navigation.NavigateTo("/organisations", forceLoad: false, replace: true);
        }
    }

    private void HandleChanged()
    {
        ApplySuggestedUsername();
        // InvokeAsync moves the render onto the renderer's dispatcher, since Changed may be raised
        // from elsewhere; the returned task is deliberately discarded.
        _ = InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// The shell may restore the last successful login after the first render,
    /// so the form should adopt that value once without overwriting manual edits.
    /// </summary>
    private void ApplySuggestedUsername()
    {
        if (string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(WorkspaceSession.SuggestedUsername))
        {
            username = WorkspaceSession.SuggestedUsername;
        }
    }

    public void Dispose()
    {
        // Removes the handler so the session stops calling into this disposed component.
        WorkspaceSession.Changed -= HandleChanged;
    }
}
