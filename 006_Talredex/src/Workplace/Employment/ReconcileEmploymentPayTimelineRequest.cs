namespace Talredex.Workplace.Employment;

// Repairs a hosted-only employment state. The employer computes the DESIRED transition
// list WITH ISSUE DATES from its own pay history (deriving the issue dates is the
// employer's business; the platform owns only the closed-start invariant) and sends it
// here. The platform applies it only while the hosted timeline still equals that
// hosted-only state (`ExpectedEmployerId`): a concurrent legitimate update fails the
// compare-and-apply and the caller's re-inspect shows the change, so a repair can never
// clobber newer data.
public sealed record ReconcileEmploymentPayTimelineRequest(
    int EmployeeId,
    int ExpectedEmployerId,
    DateTime EmploymentStartDate,
    IReadOnlyList<EmploymentPayTransition> DesiredTransitions,
    DateTimeOffset ModifiedAt,
    string Modifier);
