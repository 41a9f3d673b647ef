using Yummy.Employees.Groups;

namespace NorraRel.Farm.Contracts;

public interface IEmploymentAlignmentSource
{
    Task<EmploymentAlignmentScopeListPayload> ListScopesAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default);

    Task<EmploymentAlignmentScopeCountPayload> ScanScopeCountsAsync(DateOnly from, DateOnly to, CancellationToken cancellationToken = default);

    Task<PeopleGroupListPayload<EmploymentTimelineIssueRow>> ScanScopeAsync(string organisationCode, DateOnly from, DateOnly to, CancellationToken cancellationToken = default);
}
