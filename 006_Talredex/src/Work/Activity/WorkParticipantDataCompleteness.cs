using System.Text.Json.Serialization;
using Talredex.Work.Sessions;

namespace Talredex.Work.Activity;

/// <summary>
/// Data-quality state for one person/session. It is not a substitute for
/// payroll; instead it tells users exactly why clock, piece-rate, school-entry,
/// or dispute evidence needs attention.
/// </summary>
public record WorkParticipantDataCompleteness
{
    /// <summary>
    /// Starts as Unknown, so a record built without evidence never claims to be complete or to need
    /// attention.
    /// </summary>
    public WorkSessionDataCompletenessState State { get; init; } =
        WorkSessionDataCompletenessState.Unknown;

    /// <summary>
    /// Empty unless real evidence contradicts Harvest or is missing. In
    /// particular, a mature get_DayDetail row with zero rate is reconciled
    /// disagreement, not a proven "unpaid" issue.
    /// </summary>
    public WorkParticipantDataIssue[] Issues { get; init; } =
        Array.Empty<WorkParticipantDataIssue>();

    /// <summary>
    /// Derived from State on each read and excluded from JSON, so it cannot disagree with State in
    /// a payload; only NeedsAttention returns true.
    /// </summary>
    [JsonIgnore]
    public bool NeedsAttention =>
        State == WorkSessionDataCompletenessState.NeedsAttention;
}
