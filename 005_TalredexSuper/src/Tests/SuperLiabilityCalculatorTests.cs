/*
 * These tests build payslips and submissions by hand, pass them to
 * SuperLiabilityCalculator.Calculate and check the per-employee lines it returns. The first case
 * nets several submissions against two guarantee payslips for one employee. The second checks the
 * signs of the sacrifice and employer amounts and the line for an employee with submissions but no
 * payslips.
 */
using Xunit;

namespace Talredex.Super.Tests;

public class SuperLiabilityCalculatorTests
{
    [Fact]
    public void Calculate_NetsRecordedContributionsAgainstPostedGuarantee()
    {
        var rows = SuperLiabilityCalculator.Calculate(
            new DateOnly(2025, 7, 1),
            new DateOnly(2025, 9, 30),
            [
                new SuperLiabilityPayslip(1, 10, new DateOnly(2025, 7, 15), new DateOnly(2025, 7, 15), new DateOnly(2025, 7, 17), 100m, 0m, 0m),
                new SuperLiabilityPayslip(2, 10, new DateOnly(2025, 9, 15), new DateOnly(2025, 9, 15), new DateOnly(2025, 9, 17), 200m, 0m, 0m)
            ],
            [
                new SuperLiabilitySubmission(10, 100m),
                new SuperLiabilitySubmission(10, 50m),
                new SuperLiabilitySubmission(10, 25m)
            ]);

        var line = Assert.Single(rows);
        Assert.Equal("10", line.PayrollId);
        Assert.Equal(300m, line.TotalLiabilityAmount);
        // The three submissions for employee 10 are summed into one total: 100 + 50 + 25 = 175.
        Assert.Equal(175m, line.PreviouslySubmittedAmount);
        // The net is the entitlement minus the submitted total: 300 - 175 = 125.
        Assert.Equal(125m, line.NetContributionAmount);
        Assert.Equal(new[] { 1, 2 }, line.SourcePayslipIds);
    }

    [Fact]
    public void Calculate_EmitsReductionsAndSubmissionOnlyLines()
    {
        var rows = SuperLiabilityCalculator.Calculate(
            new DateOnly(2025, 7, 1),
            new DateOnly(2025, 9, 30),
            [
                new SuperLiabilityPayslip(1, 20, new DateOnly(2025, 7, 15), new DateOnly(2025, 7, 15), new DateOnly(2025, 7, 17), 100m, 10m, -5m)
            ],
            [new SuperLiabilitySubmission(30, 40m)]);

        // Lines are ordered by EmployeeId, so payslip employee 20 comes before submission-only
        // employee 30.
        Assert.Collection(
            rows,
            line =>
            {
                Assert.Equal("20", line.PayrollId);
                // The sacrifice of 10 is negated and the employer amount is -5, so 100 - 10 - 5 =
                // 85.
                Assert.Equal(85m, line.TotalLiabilityAmount);
                Assert.Equal(-10m, line.SalarySacrificeAmount);
                Assert.Equal(0m, line.PreviouslySubmittedAmount);
                Assert.Equal(85m, line.NetContributionAmount);
                Assert.Equal(new[] { 1 }, line.SourcePayslipIds);
            },
            line =>
            {
                Assert.Equal("30", line.PayrollId);
                Assert.Equal(0m, line.TotalLiabilityAmount);
                Assert.Equal(40m, line.PreviouslySubmittedAmount);
                // With no payslips the entitlement is zero, so the net is 0 - 40.
                Assert.Equal(-40m, line.NetContributionAmount);
                Assert.Empty(line.SourcePayslipIds);
            });
    }
}
