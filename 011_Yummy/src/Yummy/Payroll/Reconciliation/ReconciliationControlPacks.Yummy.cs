/*
 * Compares a payroll BAS period position with accounting evidence for labels W1 and W2, and builds
 * canonical string keys for STP income streams and employee positions. Compare rejects a
 * mismatched employer or period, negative amounts and missing evidence fields. It then truncates
 * payroll figures when the accounting side is in whole dollars, before taking the differences.
 */
using System;
using System.IO.Compression;
using System.Security.Cryptography;

namespace Yummy.Payroll.Reconciliation;

public sealed record BasPeriodComparison(
    PayrollBasPeriodPosition Payroll,
    BasAccountingPosition? Accounting,
    decimal? ComparablePayrollW1,
    decimal? ComparablePayrollW2,
    decimal? W1Difference,
    decimal? W2Difference,
    bool IsAccountingComparisonAvailable,
    bool HasCompleteAccountingLabels,
    string ComparisonBasis)
{
    public static BasPeriodComparison WithoutAccounting(PayrollBasPeriodPosition payroll)
        => new(payroll, null, null, null, null, null, false, false, "Unavailable");

    public static BasPeriodComparison Compare(PayrollBasPeriodPosition payroll, BasAccountingPosition accounting)
    {
        // Only the date parts of the periods are compared, so differing times of day still match.
        if (payroll.ContractorId != accounting.ContractorId ||
            payroll.Period.StartDate.Date != accounting.Period.StartDate.Date ||
            payroll.Period.EndDate.Date != accounting.Period.EndDate.Date)
        {
            throw new InvalidOperationException("Payroll and BAS positions must use the same employer and period.");
        }

        accounting.Period.Validate();
        if (accounting.W1 < 0m || accounting.W2 < 0m)
        {
            throw new InvalidOperationException("BAS W1 and W2 evidence cannot contain negative amounts.");
        }

        if (string.IsNullOrWhiteSpace(accounting.SourceKind) ||
            string.IsNullOrWhiteSpace(accounting.SourceReference) ||
            string.IsNullOrWhiteSpace(accounting.EvidenceSha256))
        {
            throw new InvalidOperationException("BAS evidence requires source kind, source reference and content hash.");
        }

        // Example: payroll W1 1234.99 against a truncated accounting W1 of 1234 gives a comparable
        // 1234 and a difference of 0.
        decimal Comparable(decimal value) => accounting.AmountPrecision == BasAmountPrecision.WholeDollarsTruncated
            ? decimal.Truncate(value)
            : value;
        // A missing accounting label leaves both the comparable figure and its difference null,
        // because lifted decimal subtraction propagates null.
        var comparableW1 = accounting.W1.HasValue ? Comparable(payroll.W1CompatibleGross) : (decimal?)null;
        var comparableW2 = accounting.W2.HasValue ? Comparable(payroll.W2Paygw) : (decimal?)null;
        return new BasPeriodComparison(
            payroll,
            accounting,
            comparableW1,
            comparableW2,
            comparableW1 - accounting.W1,
            comparableW2 - accounting.W2,
            true,
            accounting.W1 != null && accounting.W2 != null,
            accounting.AmountPrecision.ToString());
    }
}

public sealed record StpIncomeStreamIdentity(string TypeCode, string CountryCode)
{
    /// <summary>
    /// Null parts become empty, and parts are trimmed and upper-cased, so " au" and "AU" give the
    /// same key.
    /// </summary>
    public string Canonical => $"{(TypeCode ?? "").Trim().ToUpperInvariant()}|{(CountryCode ?? "").Trim().ToUpperInvariant()}";
}

public sealed record EmployeeStpPositionKey(
    int ContractorId,
    DateTime FinancialYearStart,
    string PayeePayrollId,
    StpIncomeStreamIdentity IncomeStream)
{
    /// <summary>
    /// PayeePayrollId is not normalised, so differences in case or spacing give distinct keys.
    /// </summary>
    public string Canonical => $"{ContractorId}|{FinancialYearStart:yyyy-MM-dd}|{PayeePayrollId}|{IncomeStream.Canonical}";
}
