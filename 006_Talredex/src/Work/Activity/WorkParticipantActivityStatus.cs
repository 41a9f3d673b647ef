namespace Talredex.Work.Activity;

/// <summary>
/// Presence only: a worker can read as signed in here while DataCompleteness still needs attention,
/// so neither should be inferred from the other.
/// </summary>
public record WorkParticipantActivityStatus
{
    /// <summary>Known = signed-in evidence exists; Unknown = not enough current evidence.</summary>
    public WorkParticipantActivityState State { get; init; }

    /// <summary>
    /// Stable Harvest signed_in evidence, for example timesheetSignedIn,
    /// returnedToWork, workNotFinished, workStillInProgress, or noRecentSignIn.
    /// </summary>
    public string? ReasonCode { get; init; }

    /// <summary>Most recent timesheet/sign-in evidence consumed to derive state.</summary>
    public DateTimeOffset? DeterminedAt { get; init; }
}
