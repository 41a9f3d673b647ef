/*
 * Holds the Farm module's people-group definitions as static get-only records, each created once
 * when the class is first used. Each definition pairs a string id with a title, a question, a row
 * type and the component type that runs it. It also carries its parameters, presets, badge and
 * record policies, and a visibility predicate. Every definition here is shown only when
 * context.IsFarmOrganisation is true. The Fixed and Preset helpers shorten the common
 * parameterless and preset cases.
 */
using NorraRel.Dashboard.Contracts;
using NorraRel.Farm.Components.People;
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Registration;

/// <summary>
///     The feature's own workflow manifests. Adding a Work view is one record here plus its row type.
///     The definition names a RECORD type and the component that runs it.
/// </summary>
public static class PeopleGroupDefinitions
{
    /// <summary>
    /// The ids are compile-time constants, and each definition below takes its Id from one of them,
    /// so other code can refer to a view by the same string.
    /// </summary>
    public const string CreatedOnId = "created-on";
    public const string MissingTfnId = "missing-tfn";
    public const string MissingEmailId = "missing-email";
    public const string MissingDobId = "missing-dob";
    public const string MissingMemberNumberId = "missing-member-number";
    public const string MissingSuperFundId = "missing-super-fund";
    public const string EmploymentTimelineIssuesId = "employment-timeline-issues";
    public const string HostPayDiscrepanciesId = "host-pay-discrepancies";

    /// <summary>
    ///     A fixed-badge, automatically recorded view without parameters, visible to farm
    ///     organisations: the same rule the Farm screens apply.
    /// </summary>
    private static PeopleGroupDefinition Fixed(string id, string title, string question,
        Type rowType, Type componentType) => new(
        Id: id,
        Title: title,
        Question: question,
        RowType: rowType,
        ComponentType: componentType,
        Parameters: [],
        Presets: [],
        BadgePolicy: PeopleGroupBadgePolicy.Fixed,
        RecordPolicy: PeopleGroupRecordPolicy.Automatic,
        CanShow: context => context.IsFarmOrganisation);

    /// <summary>
    /// Turns name/value pairs into the preset's dictionary. An empty list, as in "All active",
    /// gives an empty dictionary. A repeated name makes ToDictionary throw, so each name may appear
    /// once per preset.
    /// </summary>
    private static PeopleGroupPreset Preset(string label, params (string Name, string Value)[] parameters)
        => new(label, parameters.ToDictionary(p => p.Name, p => p.Value));

    /// <summary>
    /// This is the only definition here with parameters and presets. Both dates are optional:
    /// "from" defaults to "today-1" and "to" has a null default. The badge uses the
    /// DefaultParameters policy rather than Fixed.
    /// </summary>
    public static PeopleGroupDefinition CreatedOn { get; } = new(
        Id: CreatedOnId,
        Title: "Created date",
        Question: "Which employees were created in a date window?",
        RowType: typeof(NewStarterRow),
        ComponentType: typeof(CreatedOnGroupView),
        Parameters:
        [
            new("from", PeopleGroupParameterType.Date, Required: false, DefaultValue: "today-1"),
            new("to", PeopleGroupParameterType.Date, Required: false, DefaultValue: null)
        ],
        Presets:
        [
            Preset("Created today", ("from", "today"), ("to", "today")),
            Preset("Yesterday", ("from", "today-1"), ("to", "today-1")),
            Preset("Last 7 days", ("from", "today-6"), ("to", "today")),
            // One deliberate opt-in: the whole active workforce, with no date window.
            Preset("All active", [])
        ],
        BadgePolicy: PeopleGroupBadgePolicy.DefaultParameters,
        RecordPolicy: PeopleGroupRecordPolicy.Automatic,
        CanShow: context => context.IsFarmOrganisation);

    /// <summary>
    /// Built with a full constructor call, yet its settings match what Fixed produces: no
    /// parameters, no presets, a fixed badge, automatic recording and the farm-organisation check.
    /// </summary>
    public static PeopleGroupDefinition MissingTfn { get; } = new(
        Id: MissingTfnId,
        Title: "Missing TFN",
        Question: "Which employees of STP-enabled employers have no tax file number recorded?",
        RowType: typeof(MissingTfnRow),
        ComponentType: typeof(MissingTfnGroupView),
        Parameters: [],
        Presets: [],
        BadgePolicy: PeopleGroupBadgePolicy.Fixed,
        RecordPolicy: PeopleGroupRecordPolicy.Automatic,
        CanShow: context => context.IsFarmOrganisation);

    /// <summary>
    /// This and the next three definitions go through Fixed, so they differ only in id, title,
    /// question, row type and component type.
    /// </summary>
    public static PeopleGroupDefinition MissingEmail { get; } = Fixed(MissingEmailId,
        "Missing email", "Which employees of STP-enabled employers have no email address?",
        typeof(MissingEmailRow), typeof(MissingEmailGroupView));

    public static PeopleGroupDefinition MissingDob { get; } = Fixed(MissingDobId,
        "Missing DOB", "Which employees of STP-enabled employers have no date of birth recorded?",
        typeof(MissingDobRow), typeof(MissingDobGroupView));

    public static PeopleGroupDefinition MissingMemberNumber { get; } = Fixed(MissingMemberNumberId,
        "Missing member no.", "Which employees of STP-enabled employers have a super fund but no member number?",
        typeof(MissingMemberNumberRow), typeof(MissingMemberNumberGroupView));

    public static PeopleGroupDefinition MissingSuperFund { get; } = Fixed(MissingSuperFundId,
        "Super fund", "Which employees of STP-enabled employers have a missing or unvalidated super fund?",
        typeof(MissingSuperFundRow), typeof(MissingSuperFundGroupView));

    /// <summary>
    /// Unlike the definitions above, this one has no badge (None) and leaves recording to its
    /// component (ComponentManaged) instead of Automatic.
    /// </summary>
    public static PeopleGroupDefinition EmploymentTimelineIssues { get; } = new(
        Id: EmploymentTimelineIssuesId,
        Title: "Employment alignment",
        Question: "Which recently active employees have missing, overlapping, ambiguous, or invalid employment periods?",
        RowType: typeof(EmploymentTimelineIssueRow),
        ComponentType: typeof(EmploymentTimelineIssuesGroupView),
        Parameters: [],
        Presets: [],
        BadgePolicy: PeopleGroupBadgePolicy.None,
        RecordPolicy: PeopleGroupRecordPolicy.ComponentManaged,
        CanShow: context => context.IsFarmOrganisation);

    /// <summary>
    /// Uses the same None badge and ComponentManaged recording as the employment alignment view,
    /// with the same farm-organisation visibility rule.
    /// </summary>
    public static PeopleGroupDefinition HostPayDiscrepancies { get; } = new(
        Id: HostPayDiscrepanciesId,
        Title: "Host pay differences",
        Question: "Which linked Host employees have pay setup that differs from Home before work import?",
        RowType: typeof(HostPayDiscrepancyRow),
        ComponentType: typeof(HostPayDiscrepanciesGroupView),
        Parameters: [],
        Presets: [],
        BadgePolicy: PeopleGroupBadgePolicy.None,
        RecordPolicy: PeopleGroupRecordPolicy.ComponentManaged,
        CanShow: context => context.IsFarmOrganisation);
}
