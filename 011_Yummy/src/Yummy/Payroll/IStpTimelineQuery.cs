/*
 * Declares STP reads: runs over a period as a timeline, and history entries for one reporting case
 * GUID.
 */
namespace Yummy.Payroll
{
    public interface IStpTimelineQuery
    {
        Task<IEnumerable<StpRunVM>> GetStpTimelineAsync(DateTime periodStart, DateTime periodEnd);
        Task<IEnumerable<StpHistory>> GetStpReportingCaseAsync(Guid reportingCaseGuid);
    }
}
