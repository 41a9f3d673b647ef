/*
 * Reconciles labour cost for each worker across three sources: host work, imported work and
 * payslips. Project flattens each source into Line records through Lines, buckets them by a
 * normalised Key through Group, and builds one row through Row for every key found in any source.
 * Row sums amounts, quantities and hours for each source. Status and Cause then compare imported
 * work with host work, and payslips with imported work, to label and explain any gap. The rows are
 * sorted and the finished report is validated before it is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Yummy.Payroll.LabourCosts;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

public static class HostLabourReconciliationDetailProjector
{
    public static HostLabourReconciliationDetailReport Project(
        HostLabourCostReconciliationSource source)
    {
        // Validation runs before any projection, so every step below works on a source that has
        // passed its own checks.
        ArgumentNullException.ThrowIfNull(source);
        source.Validate();
        var importedLines = Lines(source.Work);
        // Host-side lines come from every HostWork result plus those imported lines whose host org
        // code matches the scope org (ignoring case). Imported work that the scope org hosted
        // itself therefore counts as both host and imported work.
        var hostLines = source.HostWork
            .SelectMany(Lines)
            .Concat(importedLines
                .Where(line => string.Equals(line.HostOrgCode, source.Scope.OrgCode,
                    StringComparison.OrdinalIgnoreCase)))
            .ToArray();
        var hostGroups = Group(hostLines);
        var importedGroups = Group(importedLines);
        var payslipGroups = Group(Lines(source.Payslips));
        // A key present in any of the three groups yields a row, and the groups it is missing from
        // are passed as null. Ordering uses the row's display fields, so rows that tie keep their
        // union order.
        var rows = hostGroups.Keys
            .Union(importedGroups.Keys)
            .Union(payslipGroups.Keys)
            .Select(key => Row(
                key,
                hostGroups.GetValueOrDefault(key),
                importedGroups.GetValueOrDefault(key),
                payslipGroups.GetValueOrDefault(key),
                source.Scope.OrgCode,
                source.IncludesOriginalHostWork))
            .OrderBy(row => row.WorkDate)
            .ThenBy(row => row.HostOrgCode, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.ActivityName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.EmployeeName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.PayOutcome, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.Rate)
            .ToArray();
        var report = new HostLabourReconciliationDetailReport(source, rows);
        report.Validate();
        return report;
    }

    /// <summary>
    /// Each pay item's descriptive fields are keyed by the same identity that the pay outcomes
    /// carry. Only the first item for each identity supplies them, so later duplicates add pay
    /// lines but no metadata.
    /// </summary>
    private static IReadOnlyList<Line> Lines(HostLabourCostSourceResult source)
    {
        var metadata = source.Items
            .GroupBy(item => Identity(source.Scope.OrgCode, item))
            .ToDictionary(group => group.Key, group => group.First());
        return WorkerSessionPayOutcomeProjector
            .FromGeneratedPayItems(source.Scope.OrgCode,
                source.Items.Select(item => item.PayItem),
                source.CalculationVersion, source.ObservedAt)
            .SelectMany(outcome =>
            {
                // The dictionary indexer throws KeyNotFoundException if an outcome's identity was
                // not built from one of the items above.
                var detail = metadata[outcome.Identity];
                return outcome.Select(WorkerSessionPayLens.LabourCostLines)
                    .Select(line => new Line(
                        outcome.Identity.WorkDate.Date,
                        detail.HostOrgCode,
                        detail.EmployerId,
                        outcome.Identity.SourceContractorId,
                        detail.ContractorName,
                        detail.DivisionCode,
                        outcome.Identity.ActivityId,
                        detail.ActivityName,
                        outcome.Identity.LocationId,
                        detail.LocationName,
                        Outcome(line.Kind),
                        line.Rate,
                        detail.WorkerId,
                        outcome.Identity.EmployeeId,
                        detail.EmployeeName,
                        outcome.Identity.SessionId,
                        line.Quantity,
                        line.Hours,
                        line.PayableAmount));
            })
            .ToArray();
    }

    /// <summary>
    /// Rate, pay outcome and session are left out of the key, so a worker's hourly, piece-rate and
    /// overtime lines on the same day and activity fall into one group. The numeric employer and
    /// worker ids are used when present. Otherwise the trimmed, upper-cased names are used, so " Jo
    /// Smith" and "JO SMITH" group together.
    /// </summary>
    private static Dictionary<Key, Line[]> Group(IEnumerable<Line> lines)
        => lines.GroupBy(line => new Key(
                line.WorkDate,
                Normalise(line.HostOrgCode),
                (line.EmployerId?.ToString(CultureInfo.InvariantCulture))
                    ?? Normalise(line.ContractorName),
                Normalise(line.DivisionCode),
                Normalise(line.ActivityName),
                Normalise(line.LocationName),
                (line.WorkerId?.ToString(CultureInfo.InvariantCulture))
                    ?? Normalise(line.EmployeeName)))
            .ToDictionary(group => group.Key, group => group.ToArray());

    private static HostLabourReconciliationDetailRow Row(
        Key key, Line[]? host, Line[]? imported, Line[]? payslips,
        string orgCode, bool includesOriginalHostWork)
    {
        // The descriptive fields come from imported work first, then payslips, then host work. The
        // key came from at least one non-null group, so host is non-null whenever the other two
        // are null.
        var source = imported?.FirstOrDefault() ?? payslips?.FirstOrDefault()
            ?? host!.First();
        var hostAmount = Sum(host, line => line.Amount);
        var importAmount = Sum(imported, line => line.Amount);
        var payslipAmount = Sum(payslips, line => line.Amount);
        // A missing side counts as zero. For example, host 100 and imported 120 give an import
        // difference of 20. With payslips of 110 the payslip difference is -10. The import
        // difference stays null when original host work is not part of the source.
        var importDifference = includesOriginalHostWork
            ? importAmount.GetValueOrDefault() - hostAmount.GetValueOrDefault() : (decimal?)null;
        var payslipDifference = payslipAmount.GetValueOrDefault() - importAmount.GetValueOrDefault();
        var status = Status(includesOriginalHostWork,
            host, imported, payslips, importDifference, payslipDifference);
        var cause = Cause(status, host, imported, payslips);
        return new HostLabourReconciliationDetailRow(
            source.WorkDate, orgCode, source.HostOrgCode,
            source.ContractorId, source.ContractorName,
            EmployerId(host, imported, payslips),
            key.ComparisonKey, source.DivisionCode, source.ActivityId,
            source.ActivityName, source.LocationId, source.LocationName,
            source.PayOutcome, source.Rate, source.WorkerId, source.EmployeeName,
            Sessions(host), Sessions(imported), Sessions(payslips),
            Outcomes(host), Outcomes(imported), Outcomes(payslips),
            Rates(host), Rates(imported), Rates(payslips),
            Sum(host, line => line.Quantity), Sum(imported, line => line.Quantity),
            Sum(payslips, line => line.Quantity),
            Sum(host, line => line.Hours), Sum(imported, line => line.Hours),
            Sum(payslips, line => line.Hours),
            hostAmount, importAmount, importDifference,
            payslipAmount, payslipDifference, status, cause);
    }

    private static string Status(
        bool includesOriginalHostWork, Line[]? host, Line[]? imported,
        Line[]? payslips, decimal? importDifference, decimal payslipDifference)
    {
        // Without host work only imported work and payslips are compared, and any row that has no
        // imported lines is labelled "Only in Payslips".
        if (!includesOriginalHostWork)
            return imported is not null && payslips is not null
                ? payslipDifference == 0m ? "Match" : "Different"
                : imported is not null ? "Only in Work" : "Only in Payslips";
        // Within Project this branch is reached only for keys found in payslips alone.
        if (host is null && imported is null)
            return payslips is not null ? "Only in Payslips" : "Match";
        // The first chain checks the host/imported side and the second checks the imported/payslip
        // side, so at most two issues are joined. For example, with host and payslips present but
        // imported missing, the result is "Imported Work missing · Imported Work missing for
        // Payslips".
        var issues = new List<string>();
        if (host is null) issues.Add("Host Work missing");
        else if (imported is null) issues.Add("Imported Work missing");
        else if (importDifference != 0m) issues.Add("Host / imported differ");
        if (payslips is null) issues.Add("Payslips missing");
        else if (imported is null) issues.Add("Imported Work missing for Payslips");
        else if (payslipDifference != 0m) issues.Add("Imported / Payslips differ");
        return issues.Count == 0 ? "Match" : string.Join(" · ", issues.Distinct());
    }

    private static string Cause(
        string status, Line[]? host, Line[]? imported, Line[]? payslips)
    {
        // Each comparison below names the first explanation that fits, in this order: a different
        // set of pay outcomes, then a different set of rates, then different quantity or hour
        // totals. If none of these fit, a plain amount change is reported.
        if (host is null && imported is null)
            return "Worker appears only in Payslips.";
        var causes = new List<string>();
        if (host is null) causes.Add("Worker is absent from Host Work.");
        else if (imported is null) causes.Add("Worker is absent from imported Work.");
        var hostOutcomes = Outcomes(host);
        var importedOutcomes = Outcomes(imported);
        var payslipOutcomes = Outcomes(payslips);
        var hostRates = Rates(host);
        var importedRates = Rates(imported);
        var payslipRates = Rates(payslips);
        var hostBasisChanged = DifferentBasis(host, imported);
        var payslipBasisChanged = DifferentBasis(imported, payslips);
        if (host is not null && imported is not null)
        {
            var hostAmount = Sum(host, line => line.Amount);
            var importedAmount = Sum(imported, line => line.Amount);
            if (hostAmount != importedAmount)
                causes.Add(hostOutcomes != importedOutcomes
                    ? $"Pay outcome changed from {DisplayOutcomes(host)} in Host Work to {DisplayOutcomes(imported)} in imported Work."
                    : hostRates != importedRates
                        ? $"Rate changed from {DisplayRates(host)} in Host Work to {DisplayRates(imported)} in imported Work."
                        : hostBasisChanged
                            ? "Quantity or hours changed between Host Work and imported Work."
                            : "Amount changed between Host Work and imported Work at the same displayed quantity, hours and rate.");
        }
        if (payslips is null) causes.Add("Worker is absent from Payslips.");
        else if (imported is not null)
        {
            var importedAmount = Sum(imported, line => line.Amount);
            var payslipAmount = Sum(payslips, line => line.Amount);
            if (importedAmount != payslipAmount)
                causes.Add(importedOutcomes != payslipOutcomes
                    ? $"Pay outcome changed from {DisplayOutcomes(imported)} in imported Work to {DisplayOutcomes(payslips)} in Payslips."
                    : importedRates != payslipRates
                        ? $"Rate changed from {DisplayRates(imported)} in imported Work to {DisplayRates(payslips)} in Payslips."
                        : payslipBasisChanged
                            ? "Quantity or hours changed between imported Work and Payslips."
                            : "Amount changed between imported Work and Payslips at the same displayed quantity, hours and rate.");
        }
        return causes.Count == 0
            ? "Amounts match for this worker."
            : string.Join(" ", causes.Distinct());
    }

    /// <summary>
    /// Host lines are searched first, then imported, then payslips, and the first non-null employer
    /// id is returned.
    /// </summary>
    private static int? EmployerId(params Line[]?[] sources)
        => sources.Where(lines => lines is not null)
            .SelectMany(lines => lines!)
            .Select(line => line.EmployerId)
            .FirstOrDefault(value => value is not null);

    /// <summary>
    /// Sums are compared as nullable values, so a side with no quantities (null) differs from a
    /// side whose quantities total 0.
    /// </summary>
    private static bool DifferentBasis(Line[]? left, Line[]? right)
        => Sum(left, line => line.Quantity) != Sum(right, line => line.Quantity)
           || Sum(left, line => line.Hours) != Sum(right, line => line.Hours);

    /// <summary>
    /// The result is null when the group is absent or every selected value is null. This keeps "no
    /// data" apart from a total of zero.
    /// </summary>
    private static decimal? Sum(Line[]? lines, Func<Line, decimal?> selector)
        => lines?.Select(selector).Where(value => value is not null)
            .Select(value => value!.Value).ToArray() is { Length: > 0 } values
            ? values.Sum() : null;

    /// <summary>
    /// Session ids are distinct and sorted ascending, for example "12|15|40", and a missing group
    /// gives an empty string.
    /// </summary>
    private static string Sessions(Line[]? lines) => lines is null ? ""
        : string.Join("|", lines.Where(line => line.SessionId is not null)
            .Select(line => line.SessionId!.Value).Distinct().Order());

    /// <summary>
    /// Rates are distinct, sorted numerically and printed with at most four decimals, so 25.50 and
    /// 30 become "25.5|30". Cause compares these strings to detect rate changes.
    /// </summary>
    private static string Rates(Line[]? lines) => lines is null ? ""
        : string.Join("|", lines.Where(line => line.Rate is not null)
            .Select(line => line.Rate!.Value).Distinct().Order()
            .Select(value => value.ToString("0.####", CultureInfo.InvariantCulture)));

    /// <summary>
    /// "25.5|30" is shown as "$25.5 / $30", and an empty rate list is shown as "no rate".
    /// </summary>
    private static string DisplayRates(Line[]? lines)
    {
        var value = Rates(lines);
        return string.IsNullOrWhiteSpace(value)
            ? "no rate"
            : string.Join(" / ", value.Split('|').Select(value => "$" + value));
    }

    /// <summary>
    /// Blank outcomes are dropped, and the rest are de-duplicated and sorted ignoring case.
    /// "Overtime" and "overtime" therefore yield one entry and compare equal between sources.
    /// </summary>
    private static string Outcomes(Line[]? lines) => lines is null ? ""
        : string.Join("|", lines.Select(line => line.PayOutcome)
            .Where(value => !string.IsNullOrWhiteSpace(value)).Distinct(
                StringComparer.OrdinalIgnoreCase).OrderBy(value => value,
                StringComparer.OrdinalIgnoreCase));

    private static string DisplayOutcomes(Line[]? lines)
    {
        var value = Outcomes(lines);
        return string.IsNullOrWhiteSpace(value) ? "no pay outcome" : value.Replace("|", " / ");
    }

    /// <summary>
    /// A missing work date becomes DateTime's default value. All pay items without a date for the
    /// same contractor, employee, session, activity and location therefore share one metadata
    /// entry.
    /// </summary>
    private static WorkerSessionPayIdentity Identity(
        string orgCode, HostLabourCostPayItem item)
        => new(orgCode, item.PayItem.ContractorId, item.PayItem.EmployeeId,
            item.PayItem.SessionId, item.PayItem.WorkDate?.Date ?? default,
            item.PayItem.ActivityId, item.PayItem.LocationId);

    /// <summary>
    /// Kinds not listed here fall back to the enum member's name.
    /// </summary>
    private static string Outcome(WorkerSessionPayKind kind) => kind switch
    {
        WorkerSessionPayKind.Hourly => "Hourly work",
        WorkerSessionPayKind.PieceRateUnit => "Piece rate",
        WorkerSessionPayKind.MinimumFloor => "Minimum floor",
        WorkerSessionPayKind.Shift => "Shift adjustment",
        WorkerSessionPayKind.Overtime => "Overtime",
        WorkerSessionPayKind.ToilOrFlex => "TOIL / flex",
        WorkerSessionPayKind.OtherEarning => "Other earning",
        _ => kind.ToString()
    };

    /// <summary>
    /// Null becomes an empty string, so lines with a missing name or code share a key part.
    /// </summary>
    private static string Normalise(string? value)
        => (value ?? "").Trim().ToUpperInvariant();

    /// <summary>
    /// Record equality compares every component, which is what lets GroupBy and the dictionary
    /// lookups match keys built from different sources.
    /// </summary>
    private sealed record Key(DateTime WorkDate, string HostOrgCode, string Employer,
        string DivisionCode, string ActivityName, string LocationName, string Worker)
    {
        /// <summary>
        /// Worker is left out, so the rows for different workers on the same date, host, employer,
        /// division, activity and location share this value.
        /// </summary>
        public string ComparisonKey => string.Join(
            '|', WorkDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            HostOrgCode, Employer, DivisionCode, ActivityName, LocationName);
    }

    /// <summary>
    /// Amount is the only non-nullable measure. Quantity, hours and rate may be absent, and Sum
    /// skips them when they are.
    /// </summary>
    private sealed record Line(
        DateTime WorkDate, string HostOrgCode, int? EmployerId, int ContractorId,
        string ContractorName, string DivisionCode, int? ActivityId, string ActivityName,
        int? LocationId, string LocationName, string PayOutcome, decimal? Rate,
        long? WorkerId, int EmployeeId, string EmployeeName, int? SessionId,
        decimal? Quantity, decimal? Hours, decimal Amount);
}
