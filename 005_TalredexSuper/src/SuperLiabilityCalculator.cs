namespace Talredex.Super;

/// <summary>One posted payday payslip as the super liability calculation needs it.</summary>
public record SuperLiabilityPayslip(
    int PayslipId,
    int EmployeeId,
    DateOnly PayPeriodStart,
    DateOnly PayPeriodEnd,
    DateOnly PaymentDate,
    decimal SuperGuaranteeAmount,
    decimal SalarySacrificeAmount,
    decimal EmployerAdditionalAmount);

/// <summary>One recorded super clearing-house submission as the super liability calculation needs it.</summary>
public record SuperLiabilitySubmission(int EmployeeId, decimal Amount);

/// <summary>
/// Super liability calculation: per EmployeeId, entitlement = sum of SuperGuaranteeAmount, negated
/// SalarySacrificeAmount and EmployerAdditionalAmount (each total rounded to cents); submitted = sum of
/// recorded clearing-house submissions; the difference is entitlement minus submitted.
/// A difference line is emitted when either total is non-zero; submissions matching no payslip are reported
/// with zero entitlement over the whole liability period.
/// </summary>
public static class SuperLiabilityCalculator
{
    public static IReadOnlyList<SuperLiabilityLine> Calculate(
        DateOnly liabilityStartDate,
        DateOnly liabilityEndDate,
        IReadOnlyList<SuperLiabilityPayslip> payslips,
        IReadOnlyList<SuperLiabilitySubmission> submissions)
    {
        // Each employee's submissions are summed first and then rounded to cents once, not rounded
        // per row.
        var submittedByEmployee = submissions
            .GroupBy(submission => submission.EmployeeId)
            .ToDictionary(group => group.Key, group => Math.Round(group.Sum(s => s.Amount), 2));

        var lines = new List<SuperLiabilityLine>();
        foreach (var employeeGroup in payslips.GroupBy(payslip => payslip.EmployeeId))
        {
            var ordered = employeeGroup.OrderBy(payslip => payslip.PayslipId).ToList();
            var guarantee = Math.Round(ordered.Sum(p => p.SuperGuaranteeAmount), 2);
            var reductions = Math.Round(-ordered.Sum(p => p.SalarySacrificeAmount), 2);
            var employer = Math.Round(ordered.Sum(p => p.EmployerAdditionalAmount), 2);
            // Each part is rounded to cents before being added, so the entitlement equals the sum
            // of the three reported parts.
            var entitlement = guarantee + reductions + employer;
            // Removing the matched entry leaves only submissions without payslips for the second
            // loop; with no entry, submitted is zero.
            submittedByEmployee.Remove(employeeGroup.Key, out var submitted);

            // An employee whose payslips net to zero and who has nothing submitted gets no line.
            if (entitlement == 0m && submitted == 0m)
            {
                continue;
            }

            lines.Add(new SuperLiabilityLine(
                employeeGroup.Key,
                employeeGroup.Key.ToString(),
                ordered.Min(p => p.PayPeriodStart),
                ordered.Max(p => p.PayPeriodEnd),
                guarantee, reductions, employer, 0m,
                entitlement, submitted, entitlement - submitted,
                ordered.Select(p => p.PayslipId).ToList()));
        }

        // Employees reached here have submissions but no payslips, so their line covers the whole
        // liability period.
        foreach (var (employeeId, submitted) in submittedByEmployee)
        {
            if (submitted == 0m)
            {
                continue;
            }

            lines.Add(new SuperLiabilityLine(
                employeeId, employeeId.ToString(), liabilityStartDate, liabilityEndDate,
                0m, 0m, 0m, 0m, 0m, submitted, -submitted, []));
        }

        // Payslip lines and submission-only lines are merged into a single ascending EmployeeId
        // order.
        return lines.OrderBy(line => line.EmployeeId).ToList();
    }
}
