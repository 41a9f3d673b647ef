/*
 * Reconciles payroll-ready host labour rows from three sources (host work, imported work and
 * payslips) and renders the result as CSV. Project runs each source through
 * PayrollReadyHostLabourProjector, groups every side by the same normalised key and builds one
 * reconciliation row per key found on any side. Each row carries its amounts, differences and a
 * status text. The CSV writer validates a finished report, then writes metadata records, a header
 * and one line per row into a memory stream that is rewound for the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

/// <summary>Reconciles Host Work with the imported Work and payslips.</summary>
public static class HostLabourReconciliationProjector
{
    public static HostLabourReconciliationReport Project(HostLabourCostReconciliationSource source)
    {
        ArgumentNullException.ThrowIfNull(source);
        // Validation runs before any projection, so a rejected source fails before work is done.
        source.Validate();

        // Projected once and reused twice: as the imported side and as part of the host side.
        var importedOwnerWork = PayrollReadyHostLabourProjector.Project(source.Work).Rows;
        // Imported rows whose host org matches the scope org (ignoring case) are appended to the
        // host side, so such rows count on both the host and imported sides.
        var hostWork = source.HostWork
            .SelectMany(item => PayrollReadyHostLabourProjector.Project(item).Rows)
            .Concat(importedOwnerWork.Where(row =>
                string.Equals(row.HostOrgCode, source.Scope.OrgCode, StringComparison.OrdinalIgnoreCase)))
            .ToArray();
        var hostGroups = Group(hostWork);
        var importedGroups = Group(importedOwnerWork);
        var payslipGroups = Group(PayrollReadyHostLabourProjector.Project(source.Payslips).Rows);
        // Union yields each key once, so a key present on any side produces exactly one row.
        var keys = importedGroups.Keys.Union(payslipGroups.Keys).Union(hostGroups.Keys);

        var rows = keys.Select(key =>
        {
            // A missing key leaves the array null, and Row treats null as "this source has nothing
            // for the key".
            hostGroups.TryGetValue(key, out var host);
            importedGroups.TryGetValue(key, out var imported);
            payslipGroups.TryGetValue(key, out var payslips);
            return Row(key, host, imported, payslips, source.Scope.OrgCode, source.IncludesOriginalHostWork);
        }).OrderBy(row => row.WorkDate).ThenBy(row => row.HostOrgCode, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.ContractorName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.ActivityName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.LocationName, StringComparer.OrdinalIgnoreCase)
            .ThenBy(row => row.PayOutcome, StringComparer.OrdinalIgnoreCase)
            .ToArray();
        var report = new HostLabourReconciliationReport(source, rows);
        report.Validate();
        return report;
    }

    /// <summary>
    /// Text parts are trimmed and upper-cased and the date loses its time, so " ab co " at 09:00
    /// and "AB CO" at 17:00 on the same day share a group. The employer part is the invariant
    /// EmployerId (42 becomes "42") when present, else the normalised contractor name.
    /// </summary>
    private static Dictionary<Key, PayrollReadyHostLabourRow[]> Group(IEnumerable<PayrollReadyHostLabourRow> rows) =>
        rows.GroupBy(row => new Key(row.WorkDate.Date, Normalise(row.HostOrgCode),
                row.EmployerId?.ToString(CultureInfo.InvariantCulture) ?? Normalise(row.ContractorName), Normalise(row.DivisionCode), Normalise(row.ActivityName),
                Normalise(row.LocationName), Normalise(row.PayOutcome)))
            .ToDictionary(group => group.Key, group => group.ToArray());

    private static HostLabourReconciliationRow Row(Key key, PayrollReadyHostLabourRow[]? hostWork,
        PayrollReadyHostLabourRow[]? importedWork, PayrollReadyHostLabourRow[]? payslips, string orgCode, bool includesOriginalHostWork)
    {
        // Display fields come from imported, then payslip, then host rows; the key came from at
        // least one non-empty group, so some array is non-null.
        var first = importedWork?.FirstOrDefault() ?? payslips?.FirstOrDefault() ?? hostWork!.First();
        // Amounts stay null for an absent side, which keeps "absent" distinct from a zero total in
        // the output.
        decimal? hostAmount = Amount(hostWork), importedAmount = Amount(importedWork), payslipAmount = Amount(payslips);
        // An absent side counts as zero: host 100 with no imported work gives 0 - 100 = -100;
        // without original host work the difference stays null.
        decimal? importDifference = includesOriginalHostWork ? (importedAmount ?? 0m) - (hostAmount ?? 0m) : null;
        // Always computed: payslips 95 against imported 100 gives -5.
        var payslipDifference = (payslipAmount ?? 0m) - (importedAmount ?? 0m);
        var status = Status(includesOriginalHostWork, hostWork is not null, importedWork is not null, payslips is not null,
            importDifference, payslipDifference);
        // OrgCode is the scope org, while HostOrgCode comes from the chosen first row.
        return new HostLabourReconciliationRow(first.WorkDate, orgCode, first.HostOrgCode, first.ContractorId,
            first.ContractorName, EmployerId(hostWork, importedWork, payslips), key.ComparisonKey, first.DivisionCode, first.ActivityId,
            first.ActivityName, first.LocationId, first.LocationName, first.PayOutcome, Rates(hostWork), Rates(importedWork), Rates(payslips),
            hostAmount, importedAmount, importDifference, payslipAmount, payslipDifference, status, Lines(hostWork), Lines(importedWork),
            Lines(payslips));
    }

    /// <summary>
    /// Without original host work only imported work and payslips are compared. Otherwise two
    /// independent checks each add at most one problem.
    /// </summary>
    private static string Status(bool includesOriginalHostWork, bool hasHostWork, bool hasImportedWork,
        bool hasPayslips, decimal? importDifference, decimal payslipDifference)
    {
        if (!includesOriginalHostWork)
        {
            if (!hasImportedWork) return "Only in Payslips";
            if (!hasPayslips) return "Only in Work";
            return payslipDifference == 0m ? "Match" : "Different";
        }

        // Reached for a key found only in payslips, which is reported as "Only in Payslips".
        if (!hasHostWork && !hasImportedWork) return hasPayslips ? "Only in Payslips" : "Match";

        var problems = new List<string>();
        // The first check compares host with imported work, the second imported work with
        // payslips.
        if (!hasHostWork) problems.Add("Host Work missing");
        else if (!hasImportedWork) problems.Add("Imported Work missing");
        else if (importDifference != 0m) problems.Add("Host / imported differ");
        if (!hasPayslips) problems.Add("Payslips missing");
        else if (!hasImportedWork) problems.Add("Imported Work missing for Payslips");
        else if (payslipDifference != 0m) problems.Add("Imported / Payslips differ");
        // With host present, no imported work and payslips present, the result is "Imported Work
        // missing · Imported Work missing for Payslips".
        return problems.Count == 0 ? "Match" : string.Join(" · ", problems.Distinct());
    }

    /// <summary>
    /// Null for an absent side, so callers can tell "no rows" from a zero sum.
    /// </summary>
    private static decimal? Amount(PayrollReadyHostLabourRow[]? rows) => rows?.Sum(row => row.CalculatedAmount);
    /// <summary>
    /// Line counts add each row's source lines and fall back to 0 rather than null.
    /// </summary>
    private static int Lines(PayrollReadyHostLabourRow[]? rows) => rows?.Sum(row => row.SourceLineCount) ?? 0;
    /// <summary>
    /// Searches host, imported, then payslip rows in call order and returns the first non-null
    /// EmployerId, or null if none has one.
    /// </summary>
    private static int? EmployerId(params PayrollReadyHostLabourRow[]?[] sources) =>
        sources.Where(rows => rows is not null).SelectMany(rows => rows!).Select(row => row.EmployerId)
            .FirstOrDefault(value => value.HasValue);

    /// <summary>
    /// Distinct rates, ascending, with up to four decimals and no trailing zeros: 12.5, 12.50 and 9
    /// give "9|12.5"; an absent side or no rates gives "".
    /// </summary>
    private static string Rates(PayrollReadyHostLabourRow[]? rows) => rows is null ? "" :
        string.Join("|", rows.Where(row => row.Rate.HasValue).Select(row => row.Rate!.Value).Distinct().Order()
            .Select(value => value.ToString("0.####", CultureInfo.InvariantCulture)));

    /// <summary>
    /// Null becomes an empty string, so a missing field and a blank one group together.
    /// </summary>
    private static string Normalise(string? value) => (value ?? "").Trim().ToUpperInvariant();

    /// <summary>
    /// Record value equality lets Key serve directly as the dictionary key in Group.
    /// </summary>
    private sealed record Key(DateTime WorkDate, string HostOrgCode, string Employer, string DivisionCode,
        string ActivityName, string LocationName, string PayOutcome)
    {
        /// <summary>
        /// PayOutcome is part of the grouping key but left out here, so rows that differ only by
        /// pay outcome share a ComparisonKey.
        /// </summary>
        public string ComparisonKey => string.Join('|', WorkDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            HostOrgCode, Employer, DivisionCode, ActivityName, LocationName);
    }

}

/// <summary>Renders a Host Work reconciliation artifact as CSV with explanatory metadata rows.</summary>
public static class HostLabourReconciliationCsvReport
{
    /// <summary>
    /// Written as the first metadata record so readers can identify the layout.
    /// </summary>
    public const string ArtifactVersion = "host-labour-reconciliation-csv-v3";

    public static async Task<Stream> CreateAsync(HostLabourReconciliationReport report,
        CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(report);
        report.Validate();
        var stream = new MemoryStream();
        // leaveOpen is true so disposing the writer leaves the returned stream usable; output is
        // UTF-8 without a byte order mark, with CRLF line ends.
        await using var writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true) { NewLine = "\r\n" };
        // The "#" records come before the header line, one key and value per record.
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#artifact", ArtifactVersion);
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#org", report.Source.Scope.OrgCode);
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#period_start",
            RecordedWorkCsvArtifactWriter.Date(report.Source.Scope.PeriodStart));
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#period_end",
            RecordedWorkCsvArtifactWriter.Date(report.Source.Scope.PeriodEnd));
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#includes_original_host_work",
            RecordedWorkCsvArtifactWriter.Boolean(report.Source.IncludesOriginalHostWork));
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#imported_work_observed_at",
            report.Source.Work.ObservedAt.ToString("O", CultureInfo.InvariantCulture));
        await RecordedWorkCsvArtifactWriter.WriteRecord(writer, cancellationToken, "#payslips_observed_at",
            report.Source.Payslips.ObservedAt.ToString("O", CultureInfo.InvariantCulture));
        // Column order here must stay in step with the value array built for each row below.
        var header = new[] { "WorkDate", "OrgCode", "HostOrgCode", "ContractorId", "ContractorName", "EmployerId", "ComparisonKey",
            "DivisionCode", "ActivityId", "ActivityName", "LocationId", "LocationName", "PayOutcome", "HostRates",
            "ImportedRates", "PayslipRates",
            "HostWorkAmount", "ImportedWorkAmount", "ImportDifference", "PayslipAmount", "PayslipDifference", "Status",
            "HostWorkLineCount", "ImportedWorkLineCount", "PayslipLineCount" };
        // Every cell, header names included, passes through Csv before joining.
        await writer.WriteLineAsync(string.Join(",", header.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
        foreach (var row in report.Rows)
        {
            var line = new[] { RecordedWorkCsvArtifactWriter.Date(row.WorkDate), row.OrgCode, row.HostOrgCode,
                RecordedWorkCsvArtifactWriter.Integer(row.ContractorId), row.ContractorName,
                RecordedWorkCsvArtifactWriter.Integer(row.EmployerId), row.ComparisonKey,
                row.DivisionCode, RecordedWorkCsvArtifactWriter.Integer(row.ActivityId), row.ActivityName,
                RecordedWorkCsvArtifactWriter.Integer(row.LocationId), row.LocationName, row.PayOutcome,
                row.HostRates, row.ImportedRates, row.PayslipRates,
                RecordedWorkCsvArtifactWriter.Decimal(row.HostWorkAmount), RecordedWorkCsvArtifactWriter.Decimal(row.ImportedWorkAmount),
                RecordedWorkCsvArtifactWriter.Decimal(row.ImportDifference), RecordedWorkCsvArtifactWriter.Decimal(row.PayslipAmount),
                RecordedWorkCsvArtifactWriter.Decimal(row.PayslipDifference), row.Status,
                RecordedWorkCsvArtifactWriter.Integer(row.HostWorkLineCount), RecordedWorkCsvArtifactWriter.Integer(row.ImportedWorkLineCount),
                RecordedWorkCsvArtifactWriter.Integer(row.PayslipLineCount) };
            await writer.WriteLineAsync(string.Join(",", line.Select(RecordedWorkCsvArtifactWriter.Csv)).AsMemory(), cancellationToken);
        }

        // Flushing before rewinding puts all buffered text in the stream, and position 0 lets the
        // caller read from the start.
        await writer.FlushAsync(cancellationToken);
        stream.Position = 0;
        return stream;
    }

}
