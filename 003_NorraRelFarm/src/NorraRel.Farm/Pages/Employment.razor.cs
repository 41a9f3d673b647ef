/*
 * Routable Blazor page that shows a tab strip of employment tools and renders one child component
 * for the selected tab. On initialisation it subscribes to reset and refresh events on an injected
 * signal, loads today's enabled hosts, and can open the host allocation tab from the query string.
 * The two host tabs appear only while at least one host is loaded. A reset rebuilds the child,
 * returns to the Conditions tab, clears the hosts and arms a single host reload for the next
 * refresh signal. Dispose removes both event handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Farm.Components.People;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Pages;

[Route("/people/employment")]
public class Employment : ComponentBase, IDisposable
{
    /// <summary>
    /// Added to each element this component builds so that scoped CSS selectors match; the header
    /// markup string carries the same attribute inline.
    /// </summary>
    private const string CssScope = "b-2el9y9b3ot";

    /// <summary>
    /// Used as the render key of whichever child is shown, so each increment makes Blazor discard
    /// the old child instance and build a new one with fresh state, even when the tab stays the
    /// same.
    /// </summary>
    private int resetGeneration;
    /// <summary>
    /// Set only by Reset and cleared by the first refresh handler that runs afterwards.
    /// </summary>
    private bool needsFarmInitialise;

    private enum EmploymentView
    {
        CheckRepair,
        Contractor,
        Terminate,
        Conditions,
        HostDifferences,
        HostAllocation,
    }

    [SupplyParameterFromQuery(Name = "tool")]
    public string? InitialTool { get; set; }

    [SupplyParameterFromQuery(Name = "host")]
    public string? InitialHost { get; set; }

    [SupplyParameterFromQuery(Name = "from")]
    public DateTime? InitialFrom { get; set; }

    [Inject]
    private IHostPayAlignmentSource HostPaySource { get; set; } = null!;

    [Inject]
    private IPeopleGroupsRefresh RefreshSignal { get; set; } = null!;

    /// <summary>
    /// Starting tab, and the tab that Reset and an empty host list fall back to.
    /// </summary>
    private EmploymentView view = EmploymentView.Conditions;

    private IReadOnlyList<HostPayHostOption> linkedHosts = Array.Empty<HostPayHostOption>();

    /// <summary>
    /// Gives the tab order; with no linked hosts only four tabs are produced: Conditions,
    /// Contractor, Terminate, and Check &amp; repair.
    /// </summary>
    private IEnumerable<(EmploymentView View, string Title)> Tabs
    {
        get
        {
            yield return (EmploymentView.Conditions, "Conditions");
            if (linkedHosts.Count > 0)
                yield return (EmploymentView.HostAllocation, "Host allocation");

            if (linkedHosts.Count > 0)
                yield return (EmploymentView.HostDifferences, "Host differences");

            yield return (EmploymentView.Contractor, "Contractor");
            yield return (EmploymentView.Terminate, "Terminate");
            yield return (EmploymentView.CheckRepair, "Check & repair");
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "employment-shell");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, "<header class=\"employment-header\" b-2el9y9b3ot><div b-2el9y9b3ot><p class=\"employment-eyebrow\" b-2el9y9b3ot>People</p>\n            <h1 b-2el9y9b3ot>Employment</h1>\n            <p b-2el9y9b3ot>Inspect employment periods and pay conditions.</p></div></header>\n\n    ");

        builder.OpenElement(4, "nav");
        builder.AddAttribute(5, "class", "employment-lenses");
        builder.AddAttribute(6, "aria-label", "Employment tools");
        builder.AddAttribute(7, "role", "tablist");
        builder.AddAttribute(8, CssScope);
        // Sequence numbers 9 to 16 repeat on every iteration, which the render tree diff accepts
        // inside a loop.
        foreach (var tab in Tabs)
        {
            // The click handler captures this local and sets the view to it; because the
            // callback's receiver is this component, the page re-renders after the click.
            var tabView = tab.View;
            var isActive = view == tabView;
            builder.OpenElement(9, "button");
            builder.AddAttribute(10, "type", "button");
            builder.AddAttribute(11, "role", "tab");
            builder.AddAttribute(12, "aria-selected", isActive);
            // A null value makes Blazor leave the class attribute out, so only the active tab gets
            // a class.
            builder.AddAttribute(13, "class", isActive ? "is-active" : null);
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { view = tabView; }));
            builder.AddAttribute(15, CssScope);
            builder.AddContent(16, tab.Title);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.AddMarkupContent(17, "\n\n    ");
        builder.OpenElement(18, "main");
        builder.AddAttribute(19, "class", "employment-workspace");
        builder.AddAttribute(20, CssScope);
        // Every branch keys its child by resetGeneration, so a reset replaces the child even when
        // the view itself is unchanged.
        switch (view)
        {
            case EmploymentView.CheckRepair:
                builder.OpenComponent<EmploymentTimelineIssuesGroupView>(21);
                builder.SetKey(resetGeneration);
                builder.CloseComponent();
                break;
            case EmploymentView.Contractor:
                builder.OpenComponent<EmploymentBulkTransition>(22);
                builder.SetKey(resetGeneration);
                builder.CloseComponent();
                break;
            case EmploymentView.Terminate:
                builder.OpenComponent<EmploymentCohortChange>(23);
                builder.AddComponentParameter(24, "Action", EmploymentCohortAction.Terminate);
                builder.SetKey(resetGeneration);
                builder.CloseComponent();
                break;
            case EmploymentView.Conditions:
                builder.OpenComponent<EmploymentConditionsChange>(25);
                builder.SetKey(resetGeneration);
                builder.CloseComponent();
                break;
            case EmploymentView.HostDifferences:
                builder.OpenComponent<HostPayDiscrepanciesGroupView>(26);
                // Hands over the host list this page loaded rather than having the child fetch its
                // own.
                builder.AddComponentParameter(27, "InitialHosts", linkedHosts);
                builder.SetKey(resetGeneration);
                builder.CloseComponent();
                break;
            case EmploymentView.HostAllocation:
                builder.OpenComponent<HostAllocationView>(28);
                // Query string values are passed straight through and may be null.
                builder.AddComponentParameter(29, "InitialHomeGapHost", InitialHost);
                builder.AddComponentParameter(30, "InitialFrom", InitialFrom);
                builder.SetKey(resetGeneration);
                builder.CloseComponent();
                break;
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        RefreshSignal.ResetRequested += OnHostResetRequested;
        RefreshSignal.RefreshRequested += OnHostRefreshRequested;
        // Hosts must be loaded before the query check, because the host allocation tab is only
        // chosen when Count is above zero.
        await LoadLinkedHostsAsync();
        // Matches "host-allocation" case-insensitively; any other value leaves the default
        // Conditions tab.
        if (string.Equals(InitialTool, "host-allocation", StringComparison.OrdinalIgnoreCase) && linkedHosts.Count > 0)
            view = EmploymentView.HostAllocation;
    }

    private void OnHostResetRequested()
    {
        // Runs Reset and the re-render through the component's dispatcher rather than on the
        // thread that raised the event.
        _ = InvokeAsync(() =>
        {
            Reset();
            StateHasChanged();
        });
    }

    /// <summary>
    /// Does not reload hosts or re-render by itself; the reset handler calls StateHasChanged, and
    /// the reload waits for a later refresh signal.
    /// </summary>
    public void Reset()
    {
        resetGeneration++;
        view = EmploymentView.Conditions;
        // Emptying the list hides both host tabs until a reload fills it again.
        linkedHosts = Array.Empty<HostPayHostOption>();
        needsFarmInitialise = true;
    }

    /// <summary>
    /// Runs only after a reset, so ordinary refresh signals do not reload hosts. The flag is read
    /// and cleared inside the dispatched callback, after a reset queued before it, and before the
    /// load, so a second signal arriving during the await is ignored.
    /// </summary>
    private void OnHostRefreshRequested()
    {
        _ = InvokeAsync(async () =>
        {
            if (!needsFarmInitialise)
                return;

            needsFarmInitialise = false;
            await LoadLinkedHostsAsync();
            StateHasChanged();
        });
    }

    private async Task LoadLinkedHostsAsync()
    {
        // Today is used as both bounds, so the query covers a single day.
        var today = DateOnly.FromDateTime(DateTime.Today);
        var page = await HostPaySource.ListEnabledHostsAsync(today, today);
        // A null Hosts collection is treated as an empty list.
        linkedHosts = page.Hosts ?? Array.Empty<HostPayHostOption>();
        // If the hosts disappear while a host tab is open, the view falls back to Conditions
        // because that tab is no longer offered.
        if (linkedHosts.Count == 0 && (view == EmploymentView.HostDifferences || view == EmploymentView.HostAllocation))
            view = EmploymentView.Conditions;
    }

    public void Dispose()
    {
        // Detaching both handlers stops the signal from calling into a disposed page.
        RefreshSignal.ResetRequested -= OnHostResetRequested;
        RefreshSignal.RefreshRequested -= OnHostRefreshRequested;
    }

}
