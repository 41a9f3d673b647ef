/*
 * Builds accepted year-to-date positions for one contractor and financial year from STP history
 * rows. Accepted rows paid within the year are grouped by reporting case, and one row is kept per
 * case. The kept rows are ordered by payment date, then parsed one at a time. For each payee a
 * transmission reports, all earlier positions of that payee are dropped before its new positions
 * are stored. Every problem becomes a warning, and any warning marks the result Incomplete.
 */
using System.Text.Json;
using Yummy.Payroll.Stp;

namespace Yummy.Payroll.Reconciliation;

/// <summary>
/// Selects effective Accepted transmissions and folds their payee/income-stream positions,
/// independently of the filer projection. Later transmissions replace complete positions; they
/// do not add to earlier ones.
/// </summary>
public static class AcceptedStpPositionFolder
{
    public static AcceptedStpFoldResult Fold(
        int contractorId,
        FinancialYearWindow financialYear,
        IEnumerable<StpHistory>? history)
    {
        var warnings = new List<ReconciliationWarning>();
        // A null history is treated as empty. Rows are filtered and materialised before grouping,
        // so each reporting case yields at most one effective row.
        var effective = (history ?? [])
            .Where(a => a.ContractorId == contractorId
                && a.Status == "Accepted"
                && financialYear.ContainsPaymentDate(a.PaymentDate))
            .ToArray()
            .GroupBy(a => a.ReportingCaseGuid)
            .Select(group => SelectEffective(group, warnings))
            .Where(a => a is not null)
            .OrderBy(a => a!.PaymentDate)
            .ThenBy(a => a!.EventDate)
            .ThenBy(a => a!.ResponseReceivedAt ?? DateTimeOffset.MinValue)
            .ThenBy(a => a!.Id ?? int.MinValue)
            .ThenBy(a => a!.Guid)
            .ToArray()!;

        // Keyed by the position's canonical string with ordinal comparison, so keys differing only
        // in case stay distinct.
        var positions = new Dictionary<string, AcceptedStpYtdPosition>(StringComparer.Ordinal);
        foreach (var transmission in effective)
        {
            // A transmission that fails to read is skipped but still counts among the effective
            // GUIDs in the result.
            if (!TryReadTransmission(contractorId, financialYear, transmission, warnings, out var parsed))
                continue;

            // Replacement works per payee. If an earlier transmission gave payee P streams A and B
            // and a later one reports P with only A, then B is removed. Payees absent from the
            // later transmission keep their earlier positions.
            foreach (var payrollId in parsed.Select(a => a.Key.PayeePayrollId).Distinct(StringComparer.Ordinal))
            {
                foreach (var existing in positions
                    .Where(a => a.Value.Key.ContractorId == contractorId
                        && string.Equals(a.Value.Key.PayeePayrollId, payrollId, StringComparison.Ordinal))
                    .Select(a => a.Key)
                    .ToArray())
                {
                    positions.Remove(existing);
                }
            }

            foreach (var position in parsed)
                positions[position.Key.Canonical] = position;
        }

        return new AcceptedStpFoldResult(
            positions.Values
                .OrderBy(a => a.Key.PayeePayrollId, StringComparer.Ordinal)
                .ThenBy(a => a.Key.IncomeStream.Canonical, StringComparer.Ordinal)
                .ToDictionary(a => a.Key, a => a),
            effective.Select(a => a.Guid).ToArray(),
            warnings.Count == 0 ? ReconciliationCompleteness.Complete : ReconciliationCompleteness.Incomplete,
            warnings);
    }

    /// <summary>
    /// Picks the last row of one reporting case, ordered by response time, then event date, Id and
    /// GUID. A row with a response timestamp beats one without.
    /// </summary>
    private static StpHistory? SelectEffective(
        IEnumerable<StpHistory> reportingCase,
        ICollection<ReconciliationWarning> warnings)
    {
        var replacements = reportingCase.ToArray();
        // The warning applies only when a case has several rows and none of them has a response
        // timestamp. A single untimestamped row is accepted silently.
        if (replacements.Length > 1 && replacements.All(a => a.ResponseReceivedAt is null))
        {
            warnings.Add(new ReconciliationWarning(
                "ACCEPTED_CASE_ORDER_AMBIGUOUS",
                $"Reporting case {replacements[0].ReportingCaseGuid} has multiple accepted " +
                "transmissions but no accepted-response timestamps. Local generation and row order were used; " +
                "the result is incomplete.",
                replacements.Max(a => a.Id)));
        }

        return replacements
            .OrderBy(a => a.ResponseReceivedAt ?? DateTimeOffset.MinValue)
            .ThenBy(a => a.EventDate)
            .ThenBy(a => a.Id ?? int.MinValue)
            .ThenBy(a => a.Guid)
            .LastOrDefault();
    }

    /// <summary>
    /// Converts one transmission into positions, or returns false with a warning. On any false
    /// return the out list stays empty, so partially built positions are discarded.
    /// </summary>
    private static bool TryReadTransmission(
        int contractorId,
        FinancialYearWindow financialYear,
        StpHistory transmission,
        ICollection<ReconciliationWarning> warnings,
        out IReadOnlyList<AcceptedStpYtdPosition> positions)
    {
        positions = [];
        IStpPayEvent stp;
        // Any parse exception is turned into a warning, so one bad payload does not stop the rest
        // of the fold.
        try { stp = transmission.GetSTPEvent(); }
        catch (Exception error)
        {
            warnings.Add(new(
                "ACCEPTED_PAYLOAD_PARSE_FAILED",
                $"Accepted STP row {transmission.Id} could not be parsed: {error.Message}",
                transmission.Id));
            return false;
        }
        // A null event also fails this pattern and is reported as not STP2.
        if (stp is not Stp2EventPayer payer)
        {
            warnings.Add(new(
                "ACCEPTED_PAYLOAD_NOT_STP2",
                $"Accepted STP row {transmission.Id} is missing or uses a legacy payload " +
                "that cannot provide STP income-stream positions.",
                transmission.Id));
            return false;
        }
        // A replacement, marked by flag or by purpose, must link to its source transmission or it
        // is rejected.
        if ((transmission.IsReplacement || transmission.SubmissionPurpose == "FullFileReplacement") &&
            transmission.SourceStpGuid is null)
        {
            warnings.Add(new(
                "REPLACEMENT_SOURCE_MISSING",
                $"Accepted replacement row {transmission.Id} has no source transmission link.",
                transmission.Id));
            return false;
        }

        var selected = new List<AcceptedStpYtdPosition>();
        var seenPayees = new HashSet<string>(StringComparer.Ordinal);
        var seenPositions = new HashSet<string>(StringComparer.Ordinal);
        // Null event records give an empty but successful read, which removes no earlier
        // positions.
        foreach (var payee in payer.EventRecords ?? [])
        {
            // Ids are trimmed before the duplicate check, so " P1" and "P1" clash.
            var payeeId = payee.PayeePayrollID?.Trim();
            if (string.IsNullOrEmpty(payeeId) || !seenPayees.Add(payeeId))
            {
                warnings.Add(new(
                    "PAYEE_IDENTITY_INVALID",
                    $"Accepted STP row {transmission.Id} contains a missing or duplicate " +
                    "payee payroll ID. The transmission was not folded.",
                    transmission.Id));
                return false;
            }
            if (payee.IncomeStreams is null || payee.IncomeStreams.Count == 0)
            {
                warnings.Add(new(
                    "INCOME_STREAM_MISSING",
                    $"Accepted STP row {transmission.Id}, payee {payeeId}, contains no " +
                    "income stream. The transmission was not folded.",
                    transmission.Id));
                return false;
            }
            foreach (var stream in payee.IncomeStreams)
            {
                // The key uses the year's start date, tying every position to this financial year.
                var key = new EmployeeStpPositionKey(contractorId, financialYear.StartDate, payeeId,
                    new StpIncomeStreamIdentity(stream.IncomeStreamTypeCode, stream.IncomeStreamCountryCode));
                if (!seenPositions.Add(key.Canonical))
                {
                    warnings.Add(new(
                        "INCOME_STREAM_IDENTITY_DUPLICATE",
                        $"Accepted STP row {transmission.Id}, payee {payeeId}, contains " +
                        $"duplicate income-stream identity {key.IncomeStream.Canonical}. " +
                        "The transmission was not folded.",
                        transmission.Id));
                    return false;
                }
                // A missing final-event indicator is stored as false.
                selected.Add(new AcceptedStpYtdPosition(key, transmission.Guid, transmission.Id,
                    transmission.ResponseReceivedAt, payer.PayUpdateDate, stream.GetGrossPay(),
                    stream.PAYGWAmount, payee.FinalEventIndicator.GetValueOrDefault(),
                    payee.PayeeCessationDate, payee.CessationTypeCode, transmission.PayloadSha256));
            }
        }
        positions = selected;
        return true;
    }
}
