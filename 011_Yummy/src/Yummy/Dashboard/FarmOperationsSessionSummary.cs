namespace Yummy.Dashboard;

/// <summary>
/// Presentation-only summary of a farming operation, optionally tagged with an organisation.
/// </summary>
public sealed record FarmOperationsSessionSummary(
    string Title,
    string WorkType,
    string Location,
    string Division,
    int WorkerCount,
    DateTimeOffset StartTime,
    DateTimeOffset? FinishTime,
    bool IsOngoing)
{
    /// <summary>
    /// Both organisation fields are optional and set by initializer, so a summary can exist without
    /// any organisation attached.
    /// </summary>
    public string? OrganisationCode { get; init; }

    public string? OrganisationName { get; init; }
}
