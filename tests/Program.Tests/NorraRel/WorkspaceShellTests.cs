/*
 * Renders the NorraRel workspace pages with bUnit against a host that NorraRelTestHost.Create
 * builds from a TestWorkspaceSession and a list of organisations, then checks markup, shared
 * services and saved state. Each test owns its context and disposes it at the end. Pages load
 * asynchronously, so the first check in a test uses WaitForAssertion, and later checks run once
 * that content has appeared. The organisation choice is shared through the
 * OrganisationSelectionState singleton, which tests set before rendering or change through the
 * renderer's dispatcher. HeldQuery stands in for the home and active-session queries, so a test
 * decides the order in which each organisation's answer completes.
 */
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using NorraRel.Dashboard.Contracts;
using NorraRel.Pages;
using NorraRel.Services;
using NorraRel.Startup;
using NorraRel.Theming;
using Talredex.Central;
using Xunit;

namespace Program.Tests;

public class WorkspaceShellTests
{
    /// <summary>
    /// Codes are upper case here; the restore test saves a lower-case code to check that matching
    /// ignores case.
    /// </summary>
    private static readonly OrgSumm FarmOne = new("FARM1", "Farm One", "F1", "FarmDb");
    private static readonly OrgSumm PackTwo = new("PACK2", "Pack Two", "P2", "PackDb");

    [Fact]
    public async Task Home_ShowsTheCoreModuleTilesAndTodaysSnapshot()
    {
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, FarmOne);
        // Selecting before rendering makes Home load Farm One's snapshot on its first pass, which
        // is why the first tile shows its name.
        context.Services.GetRequiredService<OrganisationSelectionState>().Select(FarmOne);

        var home = context.Render<Home>();

        // The snapshot arrives after the first render; once its empty-sessions text is present,
        // the tiles are also in place.
        home.WaitForAssertion(() => Assert.Contains("No sessions visible today", home.Markup));
        // Three primary and two secondary tiles come from the core module through the catalog.
        Assert.Equal(5, home.FindAll(".tile-zone-item").Count);
        Assert.Single(home.FindAll(".tile-zone-wide"));
        // Find returns the first match, so it is the first tile that must carry the selected
        // organisation's name.
        Assert.Contains("Farm One", home.Find(".tile-zone-item").TextContent);
    }

    /// <summary>
    /// Holds each organisation's answer until the test releases it, so two refreshes can finish
    /// out of order.
    /// </summary>
    private sealed class HeldQuery : IWorkspaceHomeQuery, IActiveSessionsQuery
    {
        /// <summary>
        /// There is one completion source per organisation code, and a null organisation shares the
        /// empty-string key.
        /// </summary>
        private readonly Dictionary<string, TaskCompletionSource<string>> pending = [];

        /// <summary>
        /// Whichever side comes first, the query or Release, creates the source, so releasing
        /// before the page asks works too. Each code can be released only once, because SetResult
        /// throws on an already completed source.
        /// </summary>
        private TaskCompletionSource<string> For(OrgSumm? organisation)
        {
            var code = organisation?.Code ?? "";
            if (!pending.TryGetValue(code, out var source)) pending[code] = source = new();
            return source;
        }

        public void Release(OrgSumm organisation, string activity) => For(organisation).SetResult(activity);

        /// <summary>
        /// Waits on the held source, then builds a one-session snapshot whose two name fields both
        /// carry the released text, which is what the test looks for in the markup.
        /// </summary>
        public async Task<WorkspaceHomeSnapshot> GetTodayAsync(OrgSumm? organisation, CancellationToken cancellationToken = default)
        {
            var activity = await For(organisation).Task;
            var session = new WorkspaceHomeSessionItem(1, null, activity, activity, "D", "Division", 1, "Site", 3,
                DateTimeOffset.Now, null, true, "award", []);
            return new WorkspaceHomeSnapshot(DateOnly.FromDateTime(DateTime.Today), 1, null!, [session]);
        }

        /// <summary>
        /// Shares the source with GetTodayAsync, so one Release answers both Home and Sessions for
        /// that organisation.
        /// </summary>
        public async Task<IReadOnlyList<ActiveSessionSummary>> GetActiveSessionsAsync(OrgSumm? organisation, CancellationToken cancellationToken = default)
            => [new ActiveSessionSummary(await For(organisation).Task, 3, "Site", "07:00")];
    }

    [Fact]
    public async Task Home_and_Sessions_show_the_newly_chosen_organisation_when_the_old_ones_answer_comes_last()
    {
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, FarmOne, PackTwo);
        var query = new HeldQuery();
        // One instance serves both interfaces and is registered before any page renders, so both
        // pages resolve it.
        context.Services.AddSingleton<IWorkspaceHomeQuery>(query);
        context.Services.AddSingleton<IActiveSessionsQuery>(query);
        var selection = context.Services.GetRequiredService<OrganisationSelectionState>();
        // With Farm One selected, both pages start a request that stays pending until the test
        // releases it.
        selection.Select(FarmOne);

        var home = context.Render<Home>();
        var sessions = context.Render<Sessions>();
        // Changing the selection through the renderer's dispatcher lets the pages react on the
        // render thread and ask for Pack Two while Farm One's requests are still waiting.
        await home.InvokeAsync(() => selection.Select(PackTwo));
        await home.InvokeAsync(() => query.Release(PackTwo, "Packing shed"));
        home.WaitForAssertion(() => Assert.Contains("Packing shed", home.Markup));
        sessions.WaitForAssertion(() => Assert.Contains("Packing shed", sessions.Markup));

        // Farm One's answer, asked for first, arrives last; the pages stay on Pack Two's sessions.
        await home.InvokeAsync(() => query.Release(FarmOne, "Field picking"));
        // An empty dispatcher call gives any continuation from Farm One's late answer its turn
        // before the checks below, so a stale render would already show.
        await home.InvokeAsync(() => { });
        Assert.Contains("Packing shed", home.Markup);
        Assert.DoesNotContain("Field picking", home.Markup);
        Assert.Contains("Packing shed", sessions.Markup);
        Assert.DoesNotContain("Field picking", sessions.Markup);
    }

    [Fact]
    public async Task Organisations_ChoosingAnOrganisationSelectsAndSavesIt()
    {
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, FarmOne, PackTwo);
        // The cast relies on the host registering TestOrganisationSelectionStore for this
        // interface, and it exposes the code the page saved.
        var store = (TestOrganisationSelectionStore)context.Services.GetRequiredService<IOrganisationSelectionStore>();

        var page = context.Render<Organisations>();
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll(".org-card").Count));
        // Index 1 is Pack Two's card, as the assertions below confirm.
        page.FindAll(".org-card")[1].Click();

        // One click both updates the shared selection and saves the code through the store.
        Assert.Equal("PACK2", context.Services.GetRequiredService<OrganisationSelectionState>().Current?.Code);
        Assert.Equal("PACK2", store.SavedCode);
        Assert.Contains("org-card-selected", page.FindAll(".org-card")[1].ClassName);
        Assert.Equal("Pack Two", page.Find(".org-summary-value").TextContent);
    }

    [Fact]
    public async Task Organisations_RestoresTheSavedCodeIgnoringCase()
    {
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession { IsSignedIn = true }, FarmOne, PackTwo);
        var store = (TestOrganisationSelectionStore)context.Services.GetRequiredService<IOrganisationSelectionStore>();
        // The code is saved in lower case before the page renders, so the page's load step must
        // restore Pack Two by a case-insensitive match.
        await store.SaveSelectedOrganisationCodeAsync("pack2");

        var page = context.Render<Organisations>();

        page.WaitForAssertion(() => Assert.Equal("Pack Two", page.Find(".org-summary-value").TextContent));
    }

    [Fact]
    public async Task StartupGate_SignsInWithCredentialsBeforeShowingItsContent()
    {
        // The session is not signed in but can take credentials, so the gate shows its own form
        // instead of the child content.
        var session = new TestWorkspaceSession { SupportsCredentialSignIn = true };
        await using var context = NorraRelTestHost.Create(session);

        var gate = context.Render<WorkspaceStartupGate>(parameters => parameters
            .AddChildContent("<p id='workspace'>inside</p>"));

        gate.WaitForAssertion(() => Assert.NotNull(gate.Find("form.startup-form")));
        // The form opens with the username field already filled in; the assertion pins that value.
        Assert.Equal("Farm One", gate.Find("#startup-username").GetAttribute("value"));

        // A rejected attempt shows the error and still keeps the child content hidden.
        gate.Find("#startup-password").Change("wrong");
        gate.Find("form").Submit();
        gate.WaitForAssertion(() => Assert.Contains("Wrong username or password.", gate.Find(".startup-message").TextContent));
        Assert.Empty(gate.FindAll("#workspace"));

        // The test session accepts these credentials; success reveals the child content and moves
        // the startup flow to Ready.
        gate.Find("#startup-username").Change("ann");
        gate.Find("#startup-password").Change("secret");
        gate.Find("form").Submit();
        gate.WaitForAssertion(() => Assert.NotNull(gate.Find("#workspace")));
        Assert.Equal(WorkspaceStartupState.Ready, context.Services.GetRequiredService<IWorkspaceStartupFlow>().State);
    }

    [Fact]
    public async Task StartupGate_OffersRetryWhenRestoreFails()
    {
        // The session is signed in, but restoring it throws; the gate puts the exception message
        // after its own prefix.
        var session = new TestWorkspaceSession { IsSignedIn = true, RestoreFailure = new InvalidOperationException("disk locked") };
        await using var context = NorraRelTestHost.Create(session);

        var gate = context.Render<WorkspaceStartupGate>(parameters => parameters
            .AddChildContent("<p id='workspace'>inside</p>"));

        gate.WaitForAssertion(() => Assert.Contains("Session restore needs attention", gate.Markup));
        Assert.Contains("Unable to restore the saved session: disk locked", gate.Find(".startup-message").TextContent);

        // Cleared before clicking Try Again, so the retry restores the session and the gate then
        // shows its content.
        session.RestoreFailure = null;
        gate.FindAll("button").Single(button => button.TextContent.Contains("Try Again")).Click();
        gate.WaitForAssertion(() => Assert.NotNull(gate.Find("#workspace")));
    }

    [Fact]
    public async Task StartupGate_SendsAnExternalSignInHostToItsSignInPage()
    {
        // A session that is neither signed in nor able to take credentials gets a link to the
        // external sign-in page and no form, and the flow stops at SignInRequired.
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession());

        var gate = context.Render<WorkspaceStartupGate>(parameters => parameters
            .AddChildContent("<p id='workspace'>inside</p>"));

        gate.WaitForAssertion(() => Assert.Equal("/login", gate.Find("a.startup-link-button").GetAttribute("href")));
        Assert.Empty(gate.FindAll("form"));
        Assert.Equal(WorkspaceStartupState.SignInRequired, context.Services.GetRequiredService<IWorkspaceStartupFlow>().State);
    }

    [Fact]
    public async Task Sessions_LoadsTheActiveSessionFeedOnceSignedIn()
    {
        var session = new TestWorkspaceSession();
        await using var context = NorraRelTestHost.Create(session);

        var page = context.Render<Sessions>();
        // Checked without waiting, because before sign-in the page renders this text on its first
        // pass.
        Assert.Contains("Sign in first", page.Markup);

        session.IsSignedIn = true;
        // Setting IsSignedIn alone tells the page nothing; RaiseChanged is what makes it load the
        // feed.
        session.RaiseChanged();

        page.WaitForAssertion(() => Assert.Contains("No active sessions", page.Markup));
        // The summary stat reads zero for an empty feed.
        Assert.Equal("0", page.Find(".summary-stat-value").TextContent);
    }

    [Fact]
    public async Task ThemeToolbar_SwitchesThemeAndModeAndSavesThem()
    {
        await using var context = NorraRelTestHost.Create(new TestWorkspaceSession());
        // Loose mode lets interop calls that have no set-up result return defaults, while their
        // invocations are still recorded.
        var module = context.JSInterop.SetupModule("./_content/NorraRel/themeInterop.js");
        module.Mode = JSRuntimeMode.Loose;
        var themes = context.Services.GetRequiredService<WorkspaceThemeService>();
        // The theme service is initialised before the toolbar renders, and initialising by itself
        // must not save preferences.
        await themes.EnsureInitializedAsync(context.JSInterop.JSRuntime);
        Assert.Empty(module.Invocations["savePreferences"]);

        var toolbar = context.Render<NorraRel.Dashboard.Components.ThemeToolbar>();
        toolbar.FindAll(".theme-option").Single(button => button.TextContent.Contains("Strawberry")).Click();
        // The mode button toggles the mode, which ends up Dark here.
        toolbar.Find(".theme-mode-button").Click();

        Assert.Equal("strawberry", themes.CurrentTheme.Key);
        Assert.Equal(ThemeMode.Dark, themes.CurrentMode);
        Assert.Contains("theme-option-active", toolbar.FindAll(".theme-option").Single(button => button.TextContent.Contains("Strawberry")).ClassName);
        // The argument is serialised to a JsonElement so its properties can be read whatever its
        // CLR type; names stay as declared, hence the PascalCase keys.
        var applied = JsonSerializer.SerializeToElement(module.Invocations["applyTheme"].Last().Arguments[0]);
        Assert.Equal("dark", applied.GetProperty("Mode").GetString());
        Assert.Equal(WorkspaceThemeCatalog.Strawberry.Dark.Background,
            applied.GetProperty("CssVariables").GetProperty("--theme-shell-background").GetString());
        // Preferences are saved after the changes and carry the new theme key.
        var saved = JsonSerializer.SerializeToElement(module.Invocations["savePreferences"].Last().Arguments[0]);
        Assert.Equal("strawberry", saved.GetProperty("ThemeKey").GetString());
    }
}
