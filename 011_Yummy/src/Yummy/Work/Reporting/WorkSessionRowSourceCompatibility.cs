namespace Yummy.Work.Reporting;

/// <summary>
/// A complete source-to-consumer comparison input. A composition layer loads both facts;
/// this value only validates identity invariants and let reports compare exact values.
/// </summary>
public sealed record RecordedWorkSessionEvidence
{
    /// <summary>
    /// Provides source evidence for a session comparison workflows.
    /// </summary>
    public RecordedWorkSessionEvidence(
        string SourceName,
        RecordedWorkSessionReference Session,
        IReadOnlyList<RecordedWorkSessionParticipantEvidence> Participants,
        IReadOnlyList<RecordedWorkSessionUnitEvidence> Units)
    {
        // The constructor only assigns; nothing is checked until Validate is called, so an invalid
        // instance can exist and be deconstructed.
        this.SourceName = SourceName;
        this.Session = Session;
        this.Participants = Participants;
        this.Units = Units;
    }

    /// <summary>
    /// Gets or initializes a source name for comparison evidence.
    /// </summary>
    /// <remarks>
    /// When initializing, the value should name the legacy or FactSet input supplied after access validation and within the same organisation and pay-date scope.
    /// </remarks>
    public string SourceName { get; init; }

    /// <summary>
    /// Gets or initializes a session for comparison evidence.
    /// </summary>
    /// <remarks>
    /// Use this to align counts and labour units for one organisation and pay date across the session-query and FactSet paths.
    /// </remarks>
    public RecordedWorkSessionReference Session { get; init; }

    /// <summary>
    /// Gets or initializes participant evidence for the shared work session.
    /// </summary>
    /// <remarks>
    /// When initializing, include only participant rows loaded for the organisation and pay-date being compared after FP1 privileged-access proof has accepted access.
    /// </remarks>
    public IReadOnlyList<RecordedWorkSessionParticipantEvidence> Participants { get; init; }

    /// <summary>
    /// Gets or initializes labour-unit evidence used in reporting comparisons.
    /// </summary>
    public IReadOnlyList<RecordedWorkSessionUnitEvidence> Units { get; init; }

    /// <summary>
    /// Checks the evidence collections without performing any source comparison.
    /// </summary>
    public void Validate()
    {
        // Whitespace-only names count as missing, so every later message can assume a named
        // source.
        if (string.IsNullOrWhiteSpace(SourceName))
        {
            throw new InvalidOperationException("A compatibility evidence source is required.");
        }

        // Session is read without a null check, so a null Session fails here with a null reference
        // rather than this message. SessionId zero or negative is rejected; Date and the crew ids
        // are not checked.
        if (string.IsNullOrWhiteSpace(Session.OrgCode) || Session.SessionId <= 0)
        {
            throw new InvalidOperationException("A valid organisation and session are required.");
        }

        // Must come before the grouping below, which would otherwise fail on a null list instead
        // of raising this message. Empty lists pass; an evidence set with no participants and no
        // units is valid.
        if (Participants is null || Units is null)
        {
            throw new InvalidOperationException("Participant and unit evidence collections are required.");
        }

        // Record equality on the key compares WorkerId, OrgWorkerId and SourceRowOrder together,
        // so two rows that share a worker but differ in SourceRowOrder are distinct and pass; only
        // all three matching counts as a duplicate.
        IGrouping<RecordedWorkSessionParticipantKey, RecordedWorkSessionParticipantEvidence>? duplicateParticipant = Participants
            .GroupBy(row => row.Key)
            .FirstOrDefault(group => group.Count() > 1);
        if (duplicateParticipant is not null)
        {
            // The message carries the key's record text, so the worker ids and row order appear in
            // it but the worker name does not.
            throw new InvalidOperationException($"Participant evidence is duplicated: {duplicateParticipant.Key}.");
        }

        // Built once so the ownership check below is a set lookup per unit rather than a scan of
        // Participants.
        HashSet<RecordedWorkSessionParticipantKey> participantKeys =
            Participants.Select(row => row.Key).ToHashSet();
        // Unit keys are unique per participant, not globally: the same SourceUnitKey under two
        // different participant keys is accepted, while the same pair twice throws.
        var duplicateUnit = Units
            .GroupBy(row => (row.Participant, row.SourceUnitKey))
            .FirstOrDefault(group => group.Count() > 1);
        if (duplicateUnit is not null)
        {
            throw new InvalidOperationException($"Unit evidence is duplicated: {duplicateUnit.Key}.");
        }

        // Runs after the duplicate checks, so a unit here is rejected only for naming a
        // participant key absent from Participants; with an empty Participants list, any unit at
        // all fails this check.
        if (Units.Any(row => !participantKeys.Contains(row.Participant)))
        {
            throw new InvalidOperationException("Every unit must belong to a participant in the same evidence set.");
        }
    }

    /// <summary>
    /// Deconstructs the evidence into its source name, session, participants and units.
    /// </summary>
    public void Deconstruct(
        out string SourceName,
        out RecordedWorkSessionReference Session,
        out IReadOnlyList<RecordedWorkSessionParticipantEvidence> Participants,
        out IReadOnlyList<RecordedWorkSessionUnitEvidence> Units)
    {
        // Hands back the same list references the instance holds, so callers see the same
        // collections that Validate inspected.
        SourceName = this.SourceName;
        Session = this.Session;
        Participants = this.Participants;
        Units = this.Units;
    }
}

/// <summary>
/// One explainable disagreement between the two compatibility inputs.
/// </summary>
public sealed record RecordedWorkSessionDifference(
    RecordedWorkSessionDifferenceCode Code,
    RecordedWorkSessionParticipantKey Participant,
    string SourceUnitKey,
    string SessionQueryValue,
    string FactSetValue);

/// <summary>
/// Deterministic agreement result. An empty difference list is evidence only for the supplied
/// organisation/session and data version; it is not an authorization decision.
/// FP1 remains a privileged checkpoint and this report cannot grant consumer access on its own.
/// </summary>
public sealed record RecordedWorkSessionComparison(
    RecordedWorkSessionReference Session,
    int SessionQueryParticipantCount,
    int FactSetParticipantCount,
    int SessionQueryUnitCount,
    int FactSetUnitCount,
    IReadOnlyList<RecordedWorkSessionDifference> Differences)
{
    /// <summary>
    /// Gets a value indicating whether the recorded work session compatibility comparison passes.
    /// </summary>
    public bool IsEquivalent => Differences.Count == 0;
}
