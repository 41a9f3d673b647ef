/*
 * Turns one pay period's employment resolution into payslip generation inputs. It rejects
 * unresolved or ambiguous results, optionally checks the contractor, and starts the calculation at
 * the later of employment start and period start.
 */
using System;
using System.Linq;

namespace Yummy.Payroll;

public sealed record PayrollPayslipGenerationContext(
    int EmployeeId,
    int ContractorId,
    DateTime EmploymentContextDate,
    DateTime CalculationStartDate);

public static class PayrollPayslipGenerationPlanner
{
    public static PayrollPayslipGenerationContext Plan(
        PayrollEmploymentResolution resolution,
        int? expectedContractorId = null)
    {
        if (resolution is null) throw new ArgumentNullException(nameof(resolution));

        // Anything other than exactly one context on a ready resolution throws. Issue messages are
        // joined with spaces, with generic text used when they are blank.
        if (!resolution.IsReady || resolution.Contexts.Count != 1)
        {
            var message = string.Join(" ", resolution.Issues.Select(issue => issue.Message));
            throw new InvalidOperationException(string.IsNullOrWhiteSpace(message)
                ? $"Employee {resolution.EmployeeId} employment could not be resolved for this pay period."
                : message);
        }

        var context = resolution.Contexts.Single();
        if (expectedContractorId.HasValue && context.ContractorId != expectedContractorId.Value)
        {
            throw new InvalidOperationException(
                $"Employee {resolution.EmployeeId} resolves to Contractor {context.ContractorId}, not expected Contractor {expectedContractorId.Value}.");
        }

        // Employment starting on day 10 of a period that starts on day 1 gives day 10. A missing
        // or earlier start gives the period start. Times of day are dropped.
        var calculationStart = context.EmploymentStartDate.HasValue &&
            context.EmploymentStartDate.Value.Date > resolution.PayPeriodStart.Date
                ? context.EmploymentStartDate.Value.Date
                : resolution.PayPeriodStart.Date;

        return new PayrollPayslipGenerationContext(
            resolution.EmployeeId,
            context.ContractorId,
            context.FirstWorkDate.Date,
            calculationStart);
    }
}
