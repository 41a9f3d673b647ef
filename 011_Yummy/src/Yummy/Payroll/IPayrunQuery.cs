/*
 * Declares pay run reads keyed mostly by YummyWeek: whether a run is done, summaries over a week
 * range, the pending summary and pending employees, STP history, finals and runs, and transmission
 * evidence per STP GUID.
 */
using Yummy.Types;

namespace Yummy.Payroll;

public interface IPayrunQuery
{
    Task<bool> IsPayrunDoneAsync(YummyWeek week);

    Task<IEnumerable<PayrunSummary>> GetPayrunSummariesAsync(YummyWeek start, YummyWeek end, bool stpOnly = false);

    Task<PayrunSummary> GetPendingAsync(YummyWeek week);
    
    Task<IEnumerable<EmployeePayPending>> GetEmployeesPayPendingAsync(YummyWeek week);

    Task<IEnumerable<EmployeePayPendingLocation>> GetEmployeesPayPendingLocationAsync(YummyWeek week);
    
    Task<IEnumerable<StpHistory>> GetStpHistoryAsync(YummyWeek week);
    
    Task<IEnumerable<StpHistory>> GetStpFinalsAsync(int fyEnding);

    Task<IEnumerable<StpRunVM>> GetStpRunsAsync(DateTime periodStart, DateTime periodEnd);

    Task<IEnumerable<StpTransmissionEvidence>> GetStpTransmissionEvidenceAsync(Guid stpGuid);

    /// <summary>
    /// This is the one call here wrapped in a ResultMessage. It answers per financial year ending
    /// and contractor.
    /// </summary>
    Task<ResultMessage<bool>> HasSubmittedThisFY(int fyEnding, int contractorId);
}
