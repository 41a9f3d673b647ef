/*
 * Renders a dashboard screen that shows one of the pages the module catalog reports as visible for
 * the "fms-dashboard" screen in the current context, with a chip bar of tabs when more than one
 * page is visible. The selection is kept only as a page id, and each read of SelectedPage resolves
 * it again against the current page list. The chosen page's component is rendered through
 * DynamicComponent with a copy of its parameters, and the overview page also receives callbacks
 * that switch tabs. Changes to the organisation selection or the workspace session trigger a
 * re-render; these handlers are attached during initialization and detached on disposal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Dashboard.Components;
using NorraRel.Dashboard.Contracts;
using NorraRel.Dashboard.Services;
using NorraRel.Services;

namespace NorraRel.Farm.Pages;

public partial class FmsDashboard : ComponentBase, IDisposable
{
    private const string ScreenId = "fms-dashboard";

    [Inject]
    private NorraRelContextAccessor ContextAccessor { get; set; } = default!;

    [Inject]
    private NorraRelModuleCatalog ModuleCatalog { get; set; } = default!;

    [Inject]
    private IWorkspaceSession WorkspaceSession { get; set; } = default!;

    [Inject]
    private OrganisationSelectionState OrganisationSelection { get; set; } = default!;

    private string? selectedPageId;

    /// <summary>
    /// Recomputed on every access, so one render asks the catalog several times and always reflects
    /// the current context.
    /// </summary>
    private IReadOnlyList<RazorPageDefinition> DashboardPages => ModuleCatalog.GetVisiblePagesForScreen(ScreenId, ContextAccessor.GetCurrent());

    private RazorPageDefinition? SelectedPage
    {
        get
        {
            var pages = DashboardPages;
            // Falls back to the first visible page when the stored id is null or no longer
            // visible. Writing the resolved id back keeps the chip highlight and the body in step,
            // and with no pages the id becomes null.
            var page = pages.FirstOrDefault(page => page.Id == selectedPageId) ?? pages.FirstOrDefault();
            selectedPageId = page?.Id;
            return page;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "fms-dashboard-screen");

        builder.OpenElement(2, "header");
        builder.AddAttribute(3, "class", "fms-dashboard-top");

        builder.OpenElement(4, "div");
        builder.AddMarkupContent(5, "<div class=\"fms-dashboard-kicker\">Dashboard</div>\n            ");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "fms-dashboard-context");
        builder.AddContent(8, OrganisationSelection.Current?.Name ?? "Farm operations");
        builder.CloseElement();
        builder.CloseElement();

        if (DashboardPages.Count > 1)
        {
            builder.OpenComponent<TabChipBar>(9);
            builder.AddComponentParameter(10, "AriaLabel", "Dashboard pages");
            builder.AddComponentParameter(11, "Class", "fms-dashboard-tabs");
            builder.AddAttribute(12, "ChildContent", (RenderFragment)(tabs =>
            {
                foreach (var dashboardPage in DashboardPages)
                {
                    tabs.OpenComponent<TabChip>(13);
                    tabs.AddComponentParameter(14, "Label", dashboardPage.NavLabel);
                    tabs.AddComponentParameter(15, "IsActive", SelectedPage?.Id == dashboardPage.Id);
                    // The foreach variable is a fresh variable on each iteration, so each chip's
                    // callback selects its own page rather than the last one.
                    tabs.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectPage(dashboardPage.Id)));
                    tabs.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();

        builder.OpenElement(17, "section");
        builder.AddAttribute(18, "class", "fms-dashboard-body");

        var selectedPage = SelectedPage;
        if (selectedPage is null)
        {
            builder.AddMarkupContent(19,
                "<div class=\"fms-dashboard-empty\"><strong>No dashboard pages are available.</strong>\n" +
                "                <span>The signed-in user does not currently have access to any dashboard pages for this screen.</span></div>");
        }
        else
        {
            builder.OpenComponent<DynamicComponent>(20);
            builder.AddComponentParameter(21, "Type", selectedPage.ComponentType);
            builder.AddComponentParameter(22, "Parameters", GetComponentParameters(selectedPage));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        OrganisationSelection.Changed += HandleChanged;
        WorkspaceSession.Changed += HandleChanged;
        // Handlers are subscribed before the session start is awaited, so a change raised while
        // starting still causes a re-render.
        await WorkspaceSession.EnsureStartedAsync();
    }

    /// <summary>
    /// Only stores the id. The tabs and body update on the re-render Blazor performs after the
    /// event callback completes, and an unknown id falls back to the first page in SelectedPage.
    /// </summary>
    private void SelectPage(string pageId)
        => selectedPageId = pageId;

    private IDictionary<string, object?>? GetComponentParameters(RazorPageDefinition page)
    {
        // Copies the definition's parameters so the callbacks added below never modify the shared
        // page definition.
        Dictionary<string, object?> parameters = page.ComponentParameters == null
            ? new Dictionary<string, object?>()
            : new Dictionary<string, object?>(page.ComponentParameters);

        if (page.Id == "fms-dashboard-overview")
        {
            parameters["OnOpenActivity"] = EventCallback.Factory.Create(this, OpenActivityPage);
            parameters["OnOpenAwol"] = EventCallback.Factory.Create(this, OpenAwolPage);
        }

        // Null is passed instead of an empty dictionary when the page has no parameters at all.
        return parameters.Count == 0 ? null : parameters;
    }

    private void OpenActivityPage()
        => SelectPage("fms-dashboard-host-activity");

    private void OpenAwolPage()
        => SelectPage("fms-dashboard-awol");

    /// <summary>
    /// InvokeAsync runs StateHasChanged on the renderer's dispatcher, whichever thread raises the
    /// event; the returned task is discarded.
    /// </summary>
    private void HandleChanged()
        => _ = InvokeAsync(StateHasChanged);

    /// <summary>
    /// Removes the same handlers added in OnInitializedAsync, so the injected services stop calling
    /// into this component after it is disposed.
    /// </summary>
    public void Dispose()
    {
        OrganisationSelection.Changed -= HandleChanged;
        WorkspaceSession.Changed -= HandleChanged;
    }
}
