/*
 * Renders a Blazor page for browsing employee groups. The list of group queries comes from the
 * catalog, filtered by the visibility service against the current context. On first load the page
 * selects the first visible query, fetches its rows through the catalog's data source for that
 * query, and then fetches badge counts for the query buttons. A host refresh or reset signal can
 * reload or clear the state at any time, and every async path checks a shared generation counter
 * so that results arriving after a reset are dropped. The panel then shows either a state card or
 * the query's own component, depending on the query's record policy and the loaded rows.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NorraRel.Dashboard.Components;
using NorraRel.Dashboard.Services;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Pages;

/// <summary>
/// Built-in Work People page for host-registered group questions.
/// The host logic stays out of the shared Yummy shell.
/// </summary>
[Route("/people/groups")]
public class PeopleGroups : ComponentBase, IDisposable
{
    /// <summary>
    /// Added as a valueless attribute to every element the page builds, so that scoped stylesheet
    /// selectors match them. The raw markup buttons in the action bar repeat the same literal, so
    /// the two must change together.
    /// </summary>
    const string CssScope = "b-rxqzr2qbtu";

    [Inject] protected NorraRelContextAccessor ContextAccessor { get; set; } = default!;
    /// <summary>
    /// Its two events are subscribed in OnInitializedAsync and removed in Dispose. They are the
    /// only way outside code can reload or clear this page.
    /// </summary>
    [Inject] protected IPeopleGroupsRefresh RefreshSignal { get; set; } = default!;
    [Inject] protected IPeopleGroupBadgeQuery BadgeQuery { get; set; } = default!;
    [Inject] protected IPeopleGroupVisibility Visibility { get; set; } = default!;
    /// <summary>
    /// Serves both the full list of definitions and, by definition id, the data source that
    /// LoadAsync calls.
    /// </summary>
    [Inject] protected IPeopleGroupCatalog Catalog { get; set; } = default!;

    /// <summary>
    /// Holds only what the visibility service returned. It stays empty until InitialiseAsync
    /// completes, and becomes empty again after Reset.
    /// </summary>
    IReadOnlyList<PeopleGroupDefinition> definitions = Array.Empty<PeopleGroupDefinition>();
    PeopleGroupDefinition? selected;
    /// <summary>
    /// Null when the definition has no presets or when the user edited a parameter by hand, so no
    /// quick-pick button is highlighted.
    /// </summary>
    PeopleGroupPreset? activePreset;
    /// <summary>
    /// Maps parameter names to string values. LoadAsync copies it into each request, so edits made
    /// during a load do not change the request already sent.
    /// </summary>
    Dictionary<string, string> parameters = new();
    IReadOnlyList<IPeopleGroupMember> rows = Array.Empty<IPeopleGroupMember>();
    /// <summary>
    /// Readonly, so the same set instance is handed to the group component through ViewParameters.
    /// It is always changed in place rather than replaced.
    /// </summary>
    readonly HashSet<PeopleGroupMemberKey> selectedIds = new();
    /// <summary>
    /// Keyed by group id. It is replaced as a whole on each successful badge load, so groups
    /// missing from a result lose their count.
    /// </summary>
    Dictionary<string, PeopleGroupBadge> badges = new();
    bool isLoading;
    string? statusMessage;
    /// <summary>
    /// Incremented by every Reset. Async methods read it before awaiting and discard their results
    /// if it has changed, so a load started before a reset cannot refill the cleared state.
    /// </summary>
    int resetGeneration;

    /// <summary>
    /// Builds a new dictionary on every render. DynamicComponent assigns these entries by name, so
    /// the keys must match parameter names on the query's component type. Both callbacks point back
    /// into this page, and OnDataChanged reloads rows and badges.
    /// </summary>
    Dictionary<string, object?> ViewParameters => new()
    {
        ["Rows"] = rows,
        ["SelectedKeys"] = selectedIds,
        ["OnToggleSelection"] = EventCallback.Factory.Create<PeopleGroupMemberKey>(
            this, ToggleRow),
        ["OnDataChanged"] = EventCallback.Factory.Create(this, RefreshAsync)
    };

    /// <summary>
    /// Sequence numbers are fixed literals tied to source position, and each loop iteration reuses
    /// the same numbers. Blazor's diffing relies on this, so new elements need new literals rather
    /// than computed values.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent",
            (RenderFragment)(title => title.AddContent(2, "People Groups")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "people-groups-shell");
        builder.AddAttribute(6, CssScope);

        builder.OpenElement(7, "section");
        builder.AddAttribute(8, "class", "people-groups-toolbar");
        builder.AddAttribute(9, "aria-label", "Groups");
        builder.AddAttribute(10, CssScope);

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "people-groups-cohorts");
        builder.AddAttribute(13, "role", "group");
        builder.AddAttribute(14, "aria-label", "Group queries");
        builder.AddAttribute(15, CssScope);
        // One button per visible definition. All are disabled while loading, so a second selection
        // cannot start in the middle of a fetch.
        foreach (var definition in definitions)
        {
            builder.OpenElement(16, "button");
            builder.AddAttribute(17, "type", "button");
            // A null attribute value makes Blazor omit the attribute, so inactive buttons get no
            // class at all.
            builder.AddAttribute(18, "class", selected?.Id == definition.Id ? "is-active" : null);
            builder.AddAttribute(19, "title", definition.Question);
            builder.AddAttribute(20, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectDefinitionAsync(definition)));
            builder.AddAttribute(21, "disabled", isLoading);
            builder.AddAttribute(22, CssScope);
            builder.AddContent(23, definition.Title);
            // BadgeCount returns null for a missing badge or one that carries a status message.
            // The superscript is therefore hidden for those, and also for a count of zero.
            if (BadgeCount(definition) is int count && count > 0)
            {
                builder.OpenElement(24, "sup");
                builder.AddAttribute(25, "class", "people-groups-count");
                builder.AddAttribute(26, CssScope);
                builder.AddContent(27, count);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        // Also true when nothing is selected, because null differs from ComponentManaged. The
        // button is hidden only for queries whose component manages its own data.
        if (selected?.RecordPolicy != PeopleGroupRecordPolicy.ComponentManaged)
        {
            builder.OpenElement(28, "button");
            builder.AddAttribute(29, "type", "button");
            builder.AddAttribute(30, "class", "people-groups-refresh");
            builder.AddAttribute(31, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, RefreshAsync));
            builder.AddAttribute(32, "disabled", isLoading);
            builder.AddAttribute(33, CssScope);
            builder.AddContent(34, isLoading ? "Loading" : "Refresh");
            builder.CloseElement();
        }
        builder.CloseElement();

        // Presets and parameter inputs apply only to Automatic queries, since only those are
        // loaded by LoadAsync.
        if (selected is not null && selected.RecordPolicy == PeopleGroupRecordPolicy.Automatic)
        {
            builder.OpenElement(35, "section");
            builder.AddAttribute(36, "class", "people-groups-params");
            builder.AddAttribute(37, "aria-label", "Group parameters");
            builder.AddAttribute(38, CssScope);

            if (selected.Presets.Count > 0)
            {
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "people-groups-segment");
                builder.AddAttribute(41, "role", "group");
                builder.AddAttribute(42, "aria-label", "Quick picks");
                builder.AddAttribute(43, CssScope);
                foreach (var preset in selected.Presets)
                {
                    builder.OpenElement(44, "button");
                    builder.AddAttribute(45, "type", "button");
                    // Loses its highlight as soon as any parameter is edited, because the change
                    // handlers clear activePreset.
                    builder.AddAttribute(46, "class", activePreset == preset ? "is-active" : null);
                    builder.AddAttribute(47, "onclick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectPresetAsync(preset)));
                    builder.AddAttribute(48, "disabled", isLoading);
                    builder.AddAttribute(49, CssScope);
                    builder.AddContent(50, preset.Label);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // Date parameters are rendered before text parameters, whatever their declared order.
            // Parameters of other types get no input here.
            foreach (var parameter in selected.Parameters.Where(p => p.Type == PeopleGroupParameterType.Date))
            {
                builder.OpenElement(51, "label");
                builder.AddAttribute(52, "class", "people-groups-date");
                builder.AddAttribute(53, CssScope);
                builder.OpenElement(54, "span");
                builder.AddAttribute(55, CssScope);
                builder.AddContent(56, Capitalise(parameter.Name));
                builder.CloseElement();
                builder.AddMarkupContent(57, "\n                    ");
                builder.OpenElement(58, "input");
                builder.AddAttribute(59, "type", "date");
                // Date inputs need a yyyy-MM-dd value. A stored value that ParseDate cannot read
                // shows an empty field, while the stored string is kept.
                builder.AddAttribute(60, "value", DateInputValue(parameter.Name));
                builder.AddAttribute(61, "onchange",
                    EventCallback.Factory.Create<ChangeEventArgs>(this,
                        e => OnDateParameterChangedAsync(parameter.Name, e)));
                builder.AddAttribute(62, "disabled", isLoading);
                builder.AddAttribute(63, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }

            foreach (var parameter in selected.Parameters.Where(p => p.Type == PeopleGroupParameterType.Text))
            {
                builder.OpenElement(64, "label");
                builder.AddAttribute(65, "class", "people-groups-date");
                builder.AddAttribute(66, CssScope);
                builder.OpenElement(67, "span");
                builder.AddAttribute(68, CssScope);
                builder.AddContent(69, Capitalise(parameter.Name));
                builder.CloseElement();
                builder.AddMarkupContent(70, "\n                    ");
                builder.OpenElement(71, "input");
                builder.AddAttribute(72, "type", "text");
                builder.AddAttribute(73, "value", TextInputValue(parameter.Name));
                builder.AddAttribute(74, "onchange",
                    EventCallback.Factory.Create<ChangeEventArgs>(this,
                        e => OnTextParameterChangedAsync(parameter.Name, e)));
                builder.AddAttribute(75, "disabled", isLoading);
                builder.AddAttribute(76, CssScope);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        // The message is shown only for Automatic queries. It carries both source status text and
        // load or missing-source errors.
        if (selected?.RecordPolicy == PeopleGroupRecordPolicy.Automatic
            && !string.IsNullOrWhiteSpace(statusMessage))
        {
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "people-groups-message");
            builder.AddAttribute(79, CssScope);
            builder.AddContent(80, statusMessage);
            builder.CloseElement();
        }

        if (selected?.RecordPolicy == PeopleGroupRecordPolicy.Automatic)
        {
            builder.OpenElement(81, "section");
            builder.AddAttribute(82, "class", "people-groups-actionbar");
            builder.AddAttribute(83, "aria-label", "Group actions");
            builder.AddAttribute(84, CssScope);

            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "people-groups-selection");
            builder.AddAttribute(87, CssScope);
            builder.OpenElement(88, "strong");
            builder.AddAttribute(89, CssScope);
            // Counts every selected key. After a reload LoadAsync trims the set to the keys still
            // present among the rows, so this never exceeds rows.Count through stale keys.
            builder.AddContent(90, selectedIds.Count);
            builder.CloseElement();
            builder.AddMarkupContent(91, "\n            ");
            builder.OpenElement(92, "span");
            builder.AddAttribute(93, CssScope);
            builder.AddContent(94, "selected of ");
            builder.AddContent(95, rows.Count);
            builder.CloseElement();
            builder.AddMarkupContent(96, "\n            ");
            builder.OpenElement(97, "button");
            builder.AddAttribute(98, "type", "button");
            builder.AddAttribute(99, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, SelectAll));
            // Handlers built with EventCallback.Factory re-render the component when they finish,
            // so SelectAll and ClearSelection do not call StateHasChanged themselves.
            builder.AddAttribute(100, "disabled", isLoading || rows.Count == 0);
            builder.AddAttribute(101, CssScope);
            builder.AddContent(102, "Select all");
            builder.CloseElement();
            builder.AddMarkupContent(103, "\n            ");
            builder.OpenElement(104, "button");
            builder.AddAttribute(105, "type", "button");
            builder.AddAttribute(106, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, ClearSelection));
            builder.AddAttribute(107, "disabled", isLoading || selectedIds.Count == 0);
            builder.AddAttribute(108, CssScope);
            builder.AddContent(109, "Clear");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(110, "\n        ");
            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "people-groups-actions");
            builder.AddAttribute(113, CssScope);
            // The Print button appears only for the definition with id "created-on", and only when
            // at least one of its date parameters has a value. Both buttons here are static,
            // disabled markup with no handlers.
            if (selected?.Id == "created-on" && HasDateScope)
            {
                // AddMarkupContent does not go through AddAttribute, so the scope attribute is
                // written into the literal HTML.
                builder.AddMarkupContent(114,
                    "<button type=\"button\" disabled title=\"Coming next: A4 2 × 5 ID cards through the print planner\" b-rxqzr2qbtu>Print ID cards</button>");
            }
            builder.AddMarkupContent(115,
                "<button type=\"button\" disabled title=\"Coming later: export the selected group\" b-rxqzr2qbtu>Export</button>");
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.OpenElement(116, "section");
        builder.AddAttribute(117, "class", "people-groups-panel");
        builder.AddAttribute(118, "aria-label", "Employees in group");
        builder.AddAttribute(119, CssScope);
        // Checks run in order. Loading wins over everything else, and a null selection means there
        // are no visible definitions, either before initialisation finishes or after a reset.
        if (isLoading)
        {
            builder.OpenComponent<StateCard>(120);
            builder.AddComponentParameter(121, "Title", "Loading employees");
            builder.AddComponentParameter(122, "Copy", "Loading the employee group from the host.");
            builder.CloseComponent();
        }
        else if (selected is null)
        {
            builder.OpenComponent<StateCard>(123);
            builder.AddComponentParameter(124, "Title", "No group queries");
            builder.AddComponentParameter(125, "Copy", "No group queries are registered for this host.");
            builder.CloseComponent();
        }
        else if (selected.RecordPolicy == PeopleGroupRecordPolicy.ComponentManaged)
        {
            builder.OpenComponent<DynamicComponent>(126);
            builder.AddComponentParameter(127, "Type", selected.ComponentType);
            builder.AddComponentParameter(128, "Parameters", ViewParameters);
            builder.CloseComponent();
        }
        else if (rows.Count == 0)
        {
            builder.OpenComponent<StateCard>(129);
            builder.AddComponentParameter(130, "Title", "No employees in this group");
            builder.AddComponentParameter(131, "Copy", $"No employees matched \"{selected.Title}\".");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<DynamicComponent>(132);
            builder.AddComponentParameter(133, "Type", selected.ComponentType);
            builder.AddComponentParameter(134, "Parameters", ViewParameters);
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Subscribing before the first load ensures that a refresh or reset raised during that load is
    /// not missed.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        RefreshSignal.RefreshRequested += OnHostRefreshRequested;
        RefreshSignal.ResetRequested += OnHostResetRequested;
        await InitialiseAsync();
    }

    /// <summary>
    /// The event can be raised outside the renderer's context, and InvokeAsync dispatches onto it.
    /// With no definitions (none were visible, or Reset ran), the whole initialisation is rerun.
    /// Otherwise rows and badges reload and the current selection is kept.
    /// </summary>
    void OnHostRefreshRequested()
        => InvokeAsync(async () =>
        {
            if (definitions.Count == 0)
                await InitialiseAsync();
            else
            {
                await LoadAsync();
                await LoadBadgesAsync();
            }

            StateHasChanged();
        });

    /// <summary>
    /// Runs on the renderer's context so the clearing cannot interleave with a render.
    /// </summary>
    void OnHostResetRequested()
        => InvokeAsync(() =>
        {
            Reset();
            StateHasChanged();
        });

    /// <summary>
    /// Increments the generation first, so that every in-flight load discards its result. isLoading
    /// is cleared here because the interrupted LoadAsync's finally skips that step once the
    /// generation differs. The page then shows "No group queries" until a refresh rebuilds it.
    /// </summary>
    public void Reset()
    {
        resetGeneration++;
        definitions = Array.Empty<PeopleGroupDefinition>();
        selected = null;
        activePreset = null;
        parameters = new();
        rows = Array.Empty<IPeopleGroupMember>();
        selectedIds.Clear();
        badges = new();
        statusMessage = null;
        isLoading = false;
    }

    /// <summary>
    /// Captures the generation before the visibility call. The second check is needed because
    /// SelectDefinitionAsync awaits a load, during which a reset may occur. Badges load after the
    /// first query is selected.
    /// </summary>
    async Task InitialiseAsync()
    {
        int generation = resetGeneration;
        var visible = await Visibility.GetVisibleAsync(Catalog.Definitions, ContextAccessor.GetCurrent());
        if (generation != resetGeneration) return;
        definitions = visible;

        var first = definitions.FirstOrDefault();
        if (first is not null)
            await SelectDefinitionAsync(first);

        if (generation == resetGeneration)
            await LoadBadgesAsync();
    }

    /// <summary>
    /// Unsubscribes from host-state events so a disposed instance
    /// no longer receives them.
    /// </summary>
    public void Dispose()
    {
        // The handlers are removed by the same method groups used to subscribe, so the removal
        // matches those subscriptions.
        RefreshSignal.RefreshRequested -= OnHostRefreshRequested;
        RefreshSignal.ResetRequested -= OnHostResetRequested;
    }

    /// <summary>
    /// Clears rows and the selection before loading, so the previous query's rows never appear
    /// under the new title. The first preset, if any, supplies the parameters; otherwise the
    /// definition's defaults do. Either set is copied into a new dictionary so that later edits
    /// leave the source untouched.
    /// </summary>
    async Task SelectDefinitionAsync(PeopleGroupDefinition definition)
    {
        selected = definition;
        selectedIds.Clear();
        rows = Array.Empty<IPeopleGroupMember>();
        activePreset = definition.Presets.FirstOrDefault();
        parameters = activePreset is not null
            ? new(activePreset.Parameters)
            : new(definition.GetDefaultParameters());

        // Other policies do not load here, and their rows stay empty.
        if (definition.RecordPolicy == PeopleGroupRecordPolicy.Automatic)
            await LoadAsync();
    }

    /// <summary>
    /// Replaces the whole parameter set with the preset's own, discarding any hand edits.
    /// </summary>
    async Task SelectPresetAsync(PeopleGroupPreset preset)
    {
        activePreset = preset;
        parameters = new(preset.Parameters);
        await LoadAsync();
    }

    /// <summary>
    /// A blank value removes the key instead of storing an empty string. Any manual change clears
    /// activePreset, because the values may no longer match a preset.
    /// </summary>
    async Task OnDateParameterChangedAsync(string name, ChangeEventArgs e)
    {
        string? value = e.Value?.ToString();
        if (string.IsNullOrWhiteSpace(value))
            parameters.Remove(name);
        else
            parameters[name] = value;

        activePreset = null;
        await LoadAsync();
    }

    async Task OnTextParameterChangedAsync(string name, ChangeEventArgs e)
    {
        string? value = e.Value?.ToString();
        if (string.IsNullOrWhiteSpace(value))
            parameters.Remove(name);
        else
            parameters[name] = value.Trim();

        activePreset = null;
        await LoadAsync();
    }

    /// <summary>
    /// Does nothing for no selection or for a component-managed query.
    /// </summary>
    async Task LoadAsync()
    {
        if (selected is null || selected.RecordPolicy == PeopleGroupRecordPolicy.ComponentManaged)
            return;

        int generation = resetGeneration;
        isLoading = true;
        statusMessage = null;
        // Renders immediately so that the inputs and buttons show as disabled before the awaited
        // call begins.
        StateHasChanged();

        try
        {
            var source = Catalog.GetSource(selected.Id);
            if (source is null)
            {
                rows = Array.Empty<IPeopleGroupMember>();
                selectedIds.Clear();
                statusMessage =
                    $"\"{selected.Title}\" has no data source in this host.";
                // Returning from inside try still runs finally, which clears isLoading.
                return;
            }

            // The request gets its own copy of the parameters, so edits made while it is pending
            // do not affect it.
            var result = await source.ListAsync(
                new PeopleGroupRequest(
                    selected.Id,
                    new Dictionary<string, string>(parameters)));

            if (generation != resetGeneration)
                return;

            rows = result.Rows;
            statusMessage = result.StatusMessage;
            // Keeps only the selected keys that are still present. For example, if A and B were
            // selected and the new rows are A and C, the selection becomes A alone.
            selectedIds.IntersectWith(rows.Select(PeopleGroupMemberKey.For));
        }
        catch (Exception ex)
        {
            // A stale failure is ignored, just as a stale success is.
            if (generation != resetGeneration)
                return;

            rows = Array.Empty<IPeopleGroupMember>();
            selectedIds.Clear();
            statusMessage = $"Could not load the group: {ex.Message}";
        }
        finally
        {
            // When the generation has changed, Reset has already set isLoading to false, and this
            // load must not alter the newer state.
            if (generation == resetGeneration)
                isLoading = false;
        }
    }

    /// <summary>
    /// Loads badge counts for the queries that show them. Badge failures
    /// are intentionally isolated from the main table request.
    /// </summary>
    async Task LoadBadgesAsync()
    {
        int generation = resetGeneration;
        var badgeGroupIds = definitions
            .Where(d => d.BadgePolicy != PeopleGroupBadgePolicy.None)
            .Select(d => d.Id)
            .ToList();

        if (badgeGroupIds.Count == 0)
            return;

        try
        {
            var result = await BadgeQuery.GetBadgesAsync(badgeGroupIds);
            if (generation == resetGeneration)
            {
                badges = result.ToDictionary(
                    b => b.GroupId,
                    b => b);
            }
        }
        catch
        {
            // A badge API failure should not remove the usable group view.
        }
    }

    /// <summary>
    /// Rows load first and badges second, one after the other, for the Refresh button,
    /// OnDataChanged and host refreshes alike.
    /// </summary>
    async Task RefreshAsync()
    {
        await LoadAsync();
        await LoadBadgesAsync();
    }

    /// <summary>
    /// A badge that carries a status message is treated as having no count.
    /// </summary>
    int? BadgeCount(PeopleGroupDefinition definition)
        => badges.TryGetValue(definition.Id, out var badge)
            && badge.StatusMessage is null
            ? badge.Count
            : null;

    /// <summary>
    /// False when nothing is selected, because the null from ?. is not equal to true. True only
    /// when a date parameter of the selected query currently has a value.
    /// </summary>
    bool HasDateScope
        => selected?.Parameters.Any(p =>
            p.Type == PeopleGroupParameterType.Date
            && parameters.ContainsKey(p.Name)) == true;

    /// <summary>
    /// For example, a stored value that ParseDate reads as 5 March 2024 becomes "2024-03-05",
    /// formatted with the invariant culture so that local settings cannot change it.
    /// </summary>
    string DateInputValue(string name)
        => parameters.TryGetValue(name, out var value)
            && PeopleGroupParameterValues.ParseDate(value) is { } date
                ? date.ToString("yyyy-MM-dd",
                    System.Globalization.CultureInfo.InvariantCulture)
                : string.Empty;

    string TextInputValue(string name)
        => parameters.TryGetValue(name, out var value) ? value : string.Empty;

    /// <summary>
    /// For example, "start" becomes "Start". An empty name is returned unchanged, which avoids
    /// indexing past the end.
    /// </summary>
    static string Capitalise(string name)
        => name.Length == 0
            ? name
            : char.ToUpperInvariant(name[0]) + name[1..];

    /// <summary>
    /// Remove returns false when the key was absent; only then is the key added, so one call
    /// toggles the key.
    /// </summary>
    void ToggleRow(PeopleGroupMemberKey employee)
    {
        if (!selectedIds.Remove(employee))
            selectedIds.Add(employee);
    }

    /// <summary>
    /// Adds a key for every loaded row. Keys already selected stay selected, and the set ignores
    /// duplicates.
    /// </summary>
    void SelectAll()
    {
        foreach (var employee in rows)
            selectedIds.Add(PeopleGroupMemberKey.For(employee));
    }

    /// <summary>
    /// Clears the set in place, so ViewParameters keeps handing the same instance to the child
    /// component.
    /// </summary>
    void ClearSelection() => selectedIds.Clear();
}
