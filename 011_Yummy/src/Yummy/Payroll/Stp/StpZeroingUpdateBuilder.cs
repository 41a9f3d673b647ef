/*
 * Builds a prior-year STP update that re-reports chosen payees of an accepted source payload with
 * every amount set to zero. DerivePayeesAbsentFromPayroll checks the authoritative year-to-date
 * summaries against the source's contractor and financial year, then returns the source payroll
 * IDs that have no summary, in ordinal order. Build checks the date, the transaction ID and the
 * selected IDs, copies the source with only those payees, marks it as a non-replacing update and
 * zeroes employer and payee amounts. It then rereads every payee through StpPayeeFinancialSnapshot
 * before returning it. All failures, including thrown exceptions, come back as failed
 * ResultMessage values.
 */
using Newtonsoft.Json;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Payroll.Stp;

public static class StpZeroingUpdateBuilder
{
    public static ResultMessage<string[]> DerivePayeesAbsentFromPayroll(
        Stp2EventPayer? source,
        int contractorId,
        IEnumerable<PaymentSummaryYtd>? authoritativeTargetYearYtd)
    {
        if (source == null) return ResultMessage<string[]>.Fail("An exact source payload is required.");

        // A null summary list counts as empty, which always fails the overlap check below.
        var authoritative = (authoritativeTargetYearYtd ?? Array.Empty<PaymentSummaryYtd>()).ToArray();
        var financialYear = YummyFinYear.CreateFrom(source.PayUpdateDate);
        // Any summary from another contractor or another financial year rejects the whole set. The
        // financial year comes from the source's PayUpdateDate.
        if (authoritative.Any(a => a.ContractorId != contractorId ||
                                   a.FinancialYearStart.Date != financialYear.StartDate.Date))
            return ResultMessage<string[]>.Fail("Authoritative payroll does not belong to the source employer and financial year.");
        if (authoritative.GroupBy(a => a.EmployeeId).Any(a => a.Count() != 1))
            return ResultMessage<string[]>.Fail("Authoritative payroll contains duplicate employee summaries.");

        var sourcePayrollIds = source.EventRecords.Select(a => a.PayeePayrollID).ToArray();
        if (sourcePayrollIds.Distinct(StringComparer.Ordinal).Count() != sourcePayrollIds.Length)
            return ResultMessage<string[]>.Fail("The accepted source contains duplicate payroll IDs.");
        // Matching uses ordinal strings against the invariant-culture text of each EmployeeId, so
        // any formatting difference counts as absent.
        var payrollIds = authoritative.Select(a => a.EmployeeId.ToString(System.Globalization.CultureInfo.InvariantCulture))
            .ToHashSet(StringComparer.Ordinal);
        // Requiring some overlap stops a wrong or empty payroll from marking every source payee
        // for zeroing. Example: source IDs "7" and "9" with a summary for employee 7 give one
        // match, so only "9" is selected.
        if (sourcePayrollIds.Count(payrollIds.Contains) == 0)
            return ResultMessage<string[]>.Fail("Authoritative payroll has no overlap with the source; refusing to derive a zeroing cohort.");

        var selected = sourcePayrollIds.Where(id => !payrollIds.Contains(id))
            .OrderBy(id => id, StringComparer.Ordinal).ToArray();
        if (selected.Length == 0) return ResultMessage<string[]>.Fail("Every source payee has target-year payroll; there is no zeroing cohort.");
        return ResultMessage.Succeed(selected);
    }

    public static ResultMessage<Stp2EventPayer> Build(
        Stp2EventPayer? source,
        IEnumerable<string>? payeePayrollIds,
        DateTime updateDate,
        DateTimeOffset generatedAt,
        string acceptedBy,
        string payrollTransactionId)
    {
        if (source == null) return ResultMessage<Stp2EventPayer>.Fail("An exact source payload is required.");
        // Only the date part is compared, so 30 June 2024 at 14:00 passes and 1 July fails.
        if (updateDate.Date != new DateTime(updateDate.Year, 6, 30))
            return ResultMessage<Stp2EventPayer>.Fail("A prior-year zeroing update date must be 30 June.");
        if (string.IsNullOrWhiteSpace(payrollTransactionId))
            return ResultMessage<Stp2EventPayer>.Fail("A new payroll transaction ID is required.");
        // The new ID must differ from the source's ID by an exact, case-sensitive comparison.
        if (string.Equals(payrollTransactionId, source.PayrollTrxID, StringComparison.Ordinal))
            return ResultMessage<Stp2EventPayer>.Fail("The zeroing update requires a new payroll transaction ID.");

        // Blank or null IDs are dropped first, so a list holding only blanks fails as an empty
        // selection.
        var selected = (payeePayrollIds ?? Array.Empty<string>()).Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
        if (selected.Length == 0) return ResultMessage<Stp2EventPayer>.Fail("At least one source payee must be selected.");
        if (selected.Distinct(StringComparer.Ordinal).Count() != selected.Length)
            return ResultMessage<Stp2EventPayer>.Fail("The selected payroll IDs contain duplicates.");

        // Resolve selected identities before cloning, so invalid input cannot be silently ignored.
        var sourceLookup = source.EventRecords.GroupBy(a => a.PayeePayrollID, StringComparer.Ordinal)
            .ToDictionary(a => a.Key, a => a.ToArray(), StringComparer.Ordinal);
        // An ID that is absent from the source, or that matches several source records, lands in
        // this list.
        var missing = selected.Where(a => !sourceLookup.TryGetValue(a, out var matches) || matches.Length != 1)
            .OrderBy(a => a, StringComparer.Ordinal).ToArray();
        if (missing.Length != 0) return ResultMessage<Stp2EventPayer>.Fail("A unique source payee is required for payroll IDs: " + string.Join(",", missing));

        try
        {
            // The JSON round trip gives a separate object graph, so the changes below do not touch
            // source.
            var update = Clone(source);
            // Each selected ID maps to a copy of its single source record, ordered the same way as
            // the derived cohort.
            update.EventRecords = selected.OrderBy(a => a, StringComparer.Ordinal)
                .Select(a => Clone(sourceLookup[a][0])).ToList();
            update.PayrollTrxID = payrollTransactionId;
            // The UTC instant is kept but tagged Unspecified. For example, 10:00 at +10:00 is
            // stored as 00:00.
            update.RunDateTimeStamp = DateTime.SpecifyKind(generatedAt.UtcDateTime, DateTimeKind.Unspecified);
            update.PayUpdateDate = updateDate.Date;
            update.IsUpdate = true;
            update.IsFullFileReplacement = false;
            update.DeclarationAcceptedBy = acceptedBy;
            update.EmployerPeriodW1 = 0m;
            update.EmployerPeriodW2 = 0m;
            update.ChildSupportTotalDeductionsAmount = 0m;
            update.ChildSupportTotalGarnisheeAmount = 0m;
            foreach (var payee in update.EventRecords)
            {
                // Both period bounds collapse to the update date.
                payee.PeriodStartDate = updateDate.Date;
                payee.PeriodEndDate = updateDate.Date;
                Zero(payee);
            }

            // This reads the payee back as a snapshot. Any component that Zero left non-zero lists
            // that payee as a failure instead of returning a partly zeroed update.
            var invalid = update.EventRecords
                .Where(a => StpPayeeFinancialSnapshot.Create(a).Components.Values
                    .Any(value => !string.Equals(value, "0", StringComparison.Ordinal)))
                .Select(a => a.PayeePayrollID).ToArray();
            return invalid.Length == 0
                ? ResultMessage.Succeed(update)
                : ResultMessage<Stp2EventPayer>.Fail("Zeroing validation failed for payroll IDs: " + string.Join(",", invalid));
        }
        catch (Exception ex)
        {
            // Errors from cloning or snapshot creation surface as a failure message.
            return ResultMessage<Stp2EventPayer>.Fail(ex.Message);
        }
    }

    private static T Clone<T>(T value) =>
        JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value, Utils.JsonSettings), Utils.JsonSettings)!;

    /// <summary>
    /// Only amounts are cleared. Every list entry stays in place, so each category is still
    /// reported, with a value of zero.
    /// </summary>
    private static void Zero(Stp2EventPayee payee)
    {
        payee.TaxOffsetAmount = 0m;
        foreach (var stream in payee.IncomeStreams)
        {
            stream.PAYGWAmount = 0m;
            stream.ForeignTaxPaidAmount = 0m;
            stream.ExemptForeignIncomeAmount = 0m;
            stream.GrossAmount = 0m;
            stream.OvertimeAmount = 0m;
            stream.BonusesandCommissionsAmount = 0m;
            stream.DirectorsFeesAmount = 0m;
            stream.CDEPAmount = 0m;
            stream.PaidLeave.ForEach(a => { a.Amount = 0m; });
            stream.PayeeAllowances.ForEach(a => { a.Amount = 0m; });
            stream.SalarySacrifice.ForEach(a => { a.Amount = 0m; });
            stream.LumpSumPayments.ForEach(a => { a.Amount = 0m; });
            // All three amounts on each termination payment are cleared.
            stream.TerminationPayments.ForEach(a => { a.PayeeTerminationPaymentTaxFreeComponent = 0m; a.PayeeTerminationTaxableComponent = 0m; a.PayeeTotalETPPAYGWAmount = 0m; });
        }
        payee.PayeeDeductions.ForEach(a => a.Amount = 0m);
        payee.SuperEntitlements.ForEach(a => a.Amount = 0m);
        payee.ReportableFringeBenefits.ForEach(a => a.Amount = 0m);
    }
}
