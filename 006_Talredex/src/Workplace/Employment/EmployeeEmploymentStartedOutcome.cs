namespace Talredex.Workplace.Employment;

/// <summary>
/// The result of a start attempt. <paramref name="AlreadyApplied"/> distinguishes a
/// fresh success from a safe replay that found this operation already applied —
/// an operation-scoped applied marker, not a generic duplicate heuristic — so a
/// caller can treat a retry as success without guessing.
/// </summary>
public sealed record EmployeeEmploymentStartedOutcome(int EmployeeId, bool AlreadyApplied);
