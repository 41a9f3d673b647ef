using System.Globalization;
using Talredex.Work.Sessions;

namespace NorraRel.Work.Navigation;

/// <summary>
/// A session named by a link: its operational key, and the work date the page shows it on.
/// </summary>
public sealed record WorkSessionNavigationTarget(
    WorkSessionOperationalKey OperationalKey,
    DateOnly WorkDate);

/// <summary>
/// Links between the Work pages that open one session: the query string carries the session's
/// identity, and ResolveTarget reads it back into the same operational key the pages compare with.
/// </summary>
public static class WorkSessionNavigation
{
    private const string DateFormat = "yyyy-MM-dd";

    public static string HostActivityUri(WorkSessionIdentity identity) => "/host-activity" + Query(identity);

    public static string TimesheetsUri(WorkSessionIdentity identity) => "/timesheets" + Query(identity);

    /// <summary>
    /// Null unless the organisation, source system, source kind and a valid work date are all given.
    /// The key is built through WorkSessionIdentity, so it takes the session-ID or the scalar form
    /// just as a loaded session's key does.
    /// </summary>
    public static WorkSessionNavigationTarget? ResolveTarget(
        string? organisationCode,
        string? sourceSystem,
        string? sourceKind,
        string? sourceSessionId,
        string? workDate,
        string? title,
        string? divisionCode,
        string? locationId,
        string? activityId)
    {
        if (string.IsNullOrWhiteSpace(organisationCode) ||
            string.IsNullOrWhiteSpace(sourceSystem) ||
            string.IsNullOrWhiteSpace(sourceKind) ||
            !DateOnly.TryParseExact(workDate, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            return null;

        var identity = new WorkSessionIdentity
        {
            OrganisationCode = organisationCode,
            Source = new WorkSessionSource { System = sourceSystem, Kind = sourceKind },
            SourceSessionId = string.IsNullOrWhiteSpace(sourceSessionId) ? null : sourceSessionId,
            WorkDate = date,
            Title = title ?? "",
            DivisionCode = divisionCode ?? "",
            LocationId = locationId,
            ActivityId = activityId
        };
        return new WorkSessionNavigationTarget(identity.OperationalKey, date);
    }

    /// <summary>
    /// The parameter names are the ones HostActivity and Timesheets read; a null field is left out.
    /// </summary>
    private static string Query(WorkSessionIdentity identity)
    {
        var parts = new List<string>();
        Add(parts, "organisation", identity.OrganisationCode);
        Add(parts, "source-system", identity.Source.System);
        Add(parts, "source-kind", identity.Source.Kind);
        Add(parts, "source-session", identity.SourceSessionId);
        Add(parts, "work-date", identity.WorkDate.ToString(DateFormat, CultureInfo.InvariantCulture));
        Add(parts, "title", identity.Title);
        Add(parts, "division", identity.DivisionCode);
        Add(parts, "location", identity.LocationId);
        Add(parts, "activity", identity.ActivityId);
        return "?" + string.Join("&", parts);
    }

    private static void Add(List<string> parts, string name, string? value)
    {
        if (value is not null)
            parts.Add(name + "=" + Uri.EscapeDataString(value));
    }
}
