namespace Talredex.Work.Activity;

/// <summary>One concrete data-quality gap attached to a participant.</summary>
public record WorkParticipantDataIssue
{
    /// <summary>
    /// Stable review code. Positive gaps use Harvest's semantic codes as-is;
    /// contradiction notes submitted inline by the caller use talredex_review:*.
    /// </summary>
    public string Code { get; init; } = "";
    /// <summary>work_session, day_detail_period, clock_window, or report_status.</summary>
    public string EvidenceKind { get; init; } = "";
    /// <summary>
    /// Null when the evidence has no timestamp; the code and message still describe the gap.
    /// </summary>
    public DateTimeOffset? EvidenceAt { get; init; }
    /// <summary>
    /// Message and SuggestedAction default to empty strings, so display code never sees null.
    /// </summary>
    public string Message { get; init; } = "";
    public string SuggestedAction { get; init; } = "";
}
