namespace Talredex.Workplace.Employment;

// Repairs the more dangerous hosted-only shape: a start event plus a TERMINATION event and
// NO ADJUSTMENT. Applying `DesiredTransitions` is adding a terminal ADJUSTMENT — a
// conclusion about how the employment ended — so the apply is CONTRACTOR-EVIDENCE-GATED:
// it only succeeds when the platform holds a TERMINATION event whose RecordedAt is at or
// after `RequiredDate` (the caller's "everything must be <= N" anchor), on top of the
// compare-and-apply to the exact hosted shape for `ExpectedEmployerId`. "Employment has
// terminated by RequiredDate" therefore has a machine definition — a hosted termination
// with RecordedAt >= RequiredDate — not an admin's assertion.
// `EmploymentTerminationDate`, when the employer supplies it, must ALSO equal that hosted
// TERMINATION's TerminatedAt: otherwise a stray or premature tail ADJUSTMENT (e.g. an
// admin tail Override) could be completed into the "final" adjustment — the pairing is
// "the contractor REPORTED termination effective EmploymentTerminationDate".
public sealed record RepairHostedEmploymentPayTimelineRequest(
    int EmployeeId,
    int ContractorId,
    int ExpectedEmployerId,
    DateTime EmploymentStartDate,
    DateTime RequiredDate,
    DateTime? EmploymentTerminationDate,
    IReadOnlyList<EmploymentPayTransition> DesiredTransitions,
    DateTimeOffset ModifiedAt,
    string Modifier);
