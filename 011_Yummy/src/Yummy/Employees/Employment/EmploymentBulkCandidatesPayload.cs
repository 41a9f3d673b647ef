/*
 * Wraps the list of employment candidates with an optional status message that defaults to null.
 */
namespace Yummy.Employees.Employment;

public sealed record EmploymentBulkCandidatesPayload(
    IReadOnlyList<EmploymentBulkCandidate> Employees,
    string? StatusMessage = null);
