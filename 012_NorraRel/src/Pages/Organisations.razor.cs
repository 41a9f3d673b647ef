/*
 * Lists the organisations available to a signed-in user and lets one be picked, holding the pick
 * in a shared selection state and persisting its code through a store. Rendering chooses one of
 * four states in order: signed out, loading, empty or a grid of cards. On initialisation and on
 * every session change, the list is cleared when signed out, otherwise reloaded, with a saved
 * selection restored when none is current. Clicking a card selects it and saves its code, and
 * Dispose removes the session subscription.
 */
using Talredex.Central;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Services;

namespace NorraRel.Pages;

[Route("/organisations")]
public class Organisations : ComponentBase, IDisposable
{
    private const string ScopeAttribute = "b-bis352de62";

    /// <summary>
    /// Replaced as a whole on each refresh rather than mutated.
    /// </summary>
    private List<OrgSumm> organisations = [];
    /// <summary>
    /// True from the start of a query until the selection restore finishes.
    /// </summary>
    private bool isLoading;

    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    [Inject]
    private IOrganisationSelectionStore OrganisationSelectionStore { get; set; } = default!;

    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    [Inject]
    private IOrganisationQuery OrganisationQuery { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Organisations")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "org-page");
        builder.AddAttribute(6, ScopeAttribute);

        builder.OpenElement(7, "header");
        builder.AddAttribute(8, "class", "org-header");
        builder.AddAttribute(9, ScopeAttribute);
        builder.AddMarkupContent(10, "<div b-bis352de62><div class=\"org-kicker\" b-bis352de62>Talredex Central</div>\n            <h1 b-bis352de62>Organisations</h1>\n            <p b-bis352de62>Load the available organisations through the shared Talredex organisation query seam.</p></div>\n\n        ");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "org-summary");
        builder.AddAttribute(13, ScopeAttribute);
        builder.AddMarkupContent(14, "<div class=\"org-summary-label\" b-bis352de62>Selected</div>\n            ");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "org-summary-value");
        builder.AddAttribute(17, ScopeAttribute);
        // Shows "None" when nothing is selected.
        builder.AddContent(18, OrganisationSelection.Current?.Name ?? "None");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The signed-out check comes first, so a stale loading flag or list is never shown after
        // sign-out.
        if (!WorkspaceSession.IsSignedIn)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "org-state-card");
            builder.AddAttribute(21, ScopeAttribute);
            builder.AddMarkupContent(22, "<h2 b-bis352de62>Sign in first</h2>\n            ");
            builder.OpenElement(23, "p");
            builder.AddAttribute(24, ScopeAttribute);
            builder.AddContent(25, WorkspaceSession.StatusMessage);
            builder.CloseElement();
            builder.AddMarkupContent(26, "\n            ");
            builder.OpenComponent<NavLink>(27);
            builder.AddComponentParameter(28, "class", "org-primary-button");
            builder.AddComponentParameter(29, "href", "login");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(linkBuilder => linkBuilder.AddContent(31, "Sign In")));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (isLoading)
        {
            builder.AddMarkupContent(32, "<div class=\"org-state-card\" b-bis352de62><h2 b-bis352de62>Loading organisations</h2>\n            <p b-bis352de62>Pulling available organisations through the active query implementation.</p></div>");
        }
        else if (organisations.Count == 0)
        {
            builder.AddMarkupContent(33, "<div class=\"org-state-card\" b-bis352de62><h2 b-bis352de62>No organisations found</h2>\n            <p b-bis352de62>The current query implementation returned an empty set.</p></div>");
        }
        else
        {
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "org-grid");
            builder.AddAttribute(36, ScopeAttribute);

            foreach (var organisation in organisations)
            {
                // Case-sensitive comparison of codes; no card is highlighted when nothing is
                // selected.
                var isSelected = OrganisationSelection.Current?.Code == organisation.Code;

                builder.OpenElement(37, "button");
                // When the card is not selected, concatenating null yields "org-card " with a
                // trailing space, which the browser ignores.
                builder.AddAttribute(38, "class", "org-card " + (isSelected ? "org-card-selected" : null));
                // Each foreach iteration has its own variable, so every card's lambda selects its
                // own organisation.
                builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectOrganisationAsync(organisation)));
                builder.AddAttribute(40, ScopeAttribute);

                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "org-card-top");
                builder.AddAttribute(43, ScopeAttribute);
                builder.OpenElement(44, "span");
                builder.AddAttribute(45, "class", "org-card-code");
                builder.AddAttribute(46, ScopeAttribute);
                builder.AddContent(47, organisation.Code);
                builder.CloseElement();
                builder.AddMarkupContent(48, "\n                        ");
                builder.OpenElement(49, "span");
                builder.AddAttribute(50, "class", "org-card-dbtype");
                builder.AddAttribute(51, ScopeAttribute);
                builder.AddContent(52, organisation.DbType);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(53, "\n                    ");

                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "org-card-name");
                builder.AddAttribute(56, ScopeAttribute);
                builder.AddContent(57, organisation.Name);
                builder.CloseElement();
                builder.AddMarkupContent(58, "\n                    ");

                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "org-card-short");
                builder.AddAttribute(61, ScopeAttribute);
                builder.AddContent(62, organisation.ShortCode);
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        WorkspaceSession.Changed += HandleChanged;
        await RefreshIfNeededAsync();
    }

    /// <summary>
    /// async void because it is an event handler; an exception from the query is caught here and
    /// clears the loading flag.
    /// </summary>
    private async void HandleChanged()
    {
        try
        {
            await RefreshIfNeededAsync();
        }
        catch (Exception)
        {
            // Clears the spinner state so the page falls back to the empty or list view after a
            // failed query.
            isLoading = false;
        }

        // Runs after both success and a caught failure, so the page always reflects the latest
        // state.
        await InvokeAsync(StateHasChanged);
    }

    private async Task RefreshIfNeededAsync()
    {
        if (!WorkspaceSession.IsSignedIn)
        {
            // Signing out empties the list but leaves the shared selection untouched.
            organisations = [];
            isLoading = false;
            return;
        }

        isLoading = true;
        // Renders now so the loading card shows while the query is awaited.
        await InvokeAsync(StateHasChanged);

        // ToList takes a snapshot of the query result for rendering.
        organisations = (await OrganisationQuery.GetAllAsync()).ToList();
        // Restoring before isLoading clears means the grid's first render already highlights the
        // restored card.
        await RestoreSelectionFromStoreAsync();
        isLoading = false;
    }

    private async Task SelectOrganisationAsync(OrgSumm organisation)
    {
        OrganisationSelection.Select(organisation);
        // The in-memory selection updates before the save, so the highlight does not wait on the
        // store.
        await OrganisationSelectionStore.SaveSelectedOrganisationCodeAsync(organisation.Code);
    }

    /// <summary>
    /// The selection is host-owned, so refresh-time restoration stays on the
    /// page and does not leak into the shell or query seam.
    /// </summary>
    private async Task RestoreSelectionFromStoreAsync()
    {
        // An existing selection wins, and an empty list skips reading the store entirely.
        if (OrganisationSelection.Current is not null || organisations.Count == 0)
        {
            return;
        }

        var savedCode = await OrganisationSelectionStore.GetSelectedOrganisationCodeAsync();
        if (string.IsNullOrWhiteSpace(savedCode))
        {
            return;
        }

        // Case-insensitive match; for example a saved "abc" selects the organisation with code
        // "ABC".
        var savedOrganisation = organisations.FirstOrDefault(item =>
            string.Equals(item.Code, savedCode, StringComparison.OrdinalIgnoreCase));

        if (savedOrganisation is null)
        {
            // A saved code matching none of the loaded organisations is removed from the store, so
            // later refreshes do not look it up again.
            await OrganisationSelectionStore.ClearSelectedOrganisationCodeAsync();
            return;
        }

        OrganisationSelection.Select(savedOrganisation);
    }

    public void Dispose()
    {
        WorkspaceSession.Changed -= HandleChanged;
    }
}
