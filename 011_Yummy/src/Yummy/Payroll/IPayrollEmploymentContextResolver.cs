/*
 * Declares employment context resolution for a pay period, optionally for one employee and an
 * expected contractor. A separate call resolves pending employees, and both calls accept a
 * cancellation token.
 */
namespace Yummy.Payroll;

public interface IPayrollEmploymentContextResolver
{
    Task<IReadOnlyList<PayrollEmploymentResolution>> ResolveAsync(
        DateTime payPeriodStart,
        DateTime payPeriodEnd,
        int? employeeId = null,
        int? expectedContractorId = null,
        CancellationToken cancellationToken = default);

    Task<IReadOnlyList<PayrollPendingEmployeeResolution>> ResolvePendingAsync(
        DateTime payPeriodStart,
        DateTime payPeriodEnd,
        CancellationToken cancellationToken = default);
}
