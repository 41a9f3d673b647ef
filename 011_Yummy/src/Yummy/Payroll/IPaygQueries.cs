using Yummy.Types;

namespace Yummy.Payroll;

/// <summary>
/// PAYG summary reads. Per-year lookups take a YummyYear, and YTD lookups take the pay run period
/// bounds.
/// </summary>
public interface IPaygQueries
{
    /// <summary>
    /// Loads all PAYG summaries for a contractor and year, ordered by start time.
    /// </summary>
    Task<IEnumerable<PaygSummary>> GetForContractorAsync(YummyYear year, int contractorId);

    /// <summary>
    /// Loads a single PAYG summary by employee and contractor.
    /// </summary>
    Task<PaygSummary?> GetOneAsync(YummyYear year, int employeeId, int contractorId);

    /// <summary>
    /// Counts PAYG entries for a financial year.
    /// </summary>
    Task<int> CountForFYAsync(YummyYear year);

    /// <summary>
    /// Loads PAYG summaries for a pay run period and contractor.
    /// </summary>
    Task<ResultMessage<List<PaymentSummaryYtd>?>> GetYtdForContractorAsync(
        DateTime periodStart,
        DateTime periodEnd,
        int contractorId);

    /// <summary>
    /// Loads a single PAYG YTD summary for a pay run period and employee.
    /// </summary>
    Task<ResultMessage<PaymentSummaryYtd>> GetOneYtdAsync(
        DateTime periodStart,
        DateTime periodEnd,
        int employeeId,
        int contractorId);
}
