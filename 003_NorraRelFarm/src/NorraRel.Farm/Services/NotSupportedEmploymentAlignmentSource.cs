/*
 * Answers each alignment scan with an empty list and one shared message, whatever the date range
 * or organisation code. A from date later than to gives the same answer.
 */
using NorraRel.Farm.Contracts;
using Yummy.Employees.Groups;

namespace NorraRel.Farm.Services;

public sealed class NotSupportedEmploymentAlignmentSource : IEmploymentAlignmentSource
{
    /// <summary>
    /// A single constant keeps the messages in all three payloads identical.
    /// </summary>
    private const string Message = "Employment alignment is unavailable in this application.";

    public Task<EmploymentAlignmentScopeListPayload> ListScopesAsync(
        DateOnly from,
        DateOnly to,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult(new EmploymentAlignmentScopeListPayload(
            Array.Empty<EmploymentAlignmentScopeOption>(),
            Message));
    }

    public Task<EmploymentAlignmentScopeCountPayload> ScanScopeCountsAsync(
        DateOnly from,
        DateOnly to,
        CancellationToken cancellationToken = default)
    {
        return Task.FromResult(new EmploymentAlignmentScopeCountPayload(
            Array.Empty<EmploymentAlignmentScopeCount>(),
            Message));
    }

    public Task<PeopleGroupListPayload<EmploymentTimelineIssueRow>> ScanScopeAsync(
        string organisationCode,
        DateOnly from,
        DateOnly to,
        CancellationToken cancellationToken = default)
    {
        // The organisation code is not read, so a null, empty or unknown code produces the same
        // empty issue list.
        return Task.FromResult(new PeopleGroupListPayload<EmploymentTimelineIssueRow>(
            Array.Empty<EmploymentTimelineIssueRow>(),
            Message));
    }
}
