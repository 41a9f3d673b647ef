/*
 * Summarises a batch of pay items as a versioned shadow diagnostic. The input is read once into a
 * snapshot and hashed into a fingerprint that does not depend on item order. That fingerprint
 * becomes the context's source watermark before each item is adapted into a fact. The facts then
 * yield identity counts, gap counts, a work-date range and warning tallies. The same snapshot and
 * watermarked context also drive the compatibility comparison, so every part describes identical
 * data.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Yummy.Payroll.LabourCosts;

public static class LabourCostShadowDiagnosticBuilder
{
    public const string DiagnosticVersion = "labour-cost-shadow-v1";

    public static LabourCostShadowDiagnostic Build(
        LabourCostShadowPeriod period,
        LabourCostFactContext context,
        IEnumerable<PayItemFlat> payItems)
    {
        ArgumentNullException.ThrowIfNull(period);
        ArgumentNullException.ThrowIfNull(context);
        ArgumentNullException.ThrowIfNull(payItems);

        period.Validate();
        context.Validate();

        // Materialising once means the enumerable is read a single time; the fingerprint, the
        // facts and the compatibility check all see the same items.
        var sourceSnapshot = payItems.ToArray();
        var sourceFingerprint = CreateFingerprint(sourceSnapshot);
        // The watermark is set before adapting, so each fact carries the fingerprint of the batch
        // it came from.
        var diagnosticContext = context with
        {
            SourceWatermark = sourceFingerprint
        };

        var facts = sourceSnapshot
            .Select(a => LabourCostFactAdapter.FromPayItemFlat(a, diagnosticContext))
            .ToArray();

        // Warnings are tallied by code and ordered by code, so codes B, A, B give (A, 1), (B, 2).
        var warnings = facts
            .SelectMany(a => a.Warnings)
            .GroupBy(a => a.Code)
            .OrderBy(a => a.Key)
            .Select(a => new LabourCostWarningCount(a.Key, a.Count()))
            .ToArray();

        // Only facts with a work date feed the range; with none, both First and Last work dates
        // are null.
        var dates = facts
            .Where(a => a.WorkDate is not null)
            .Select(a => a.WorkDate!.Value.Date)
            .ToArray();

        // Distinct counts skip null provenance ids; those nulls are tallied separately by the
        // Missing counts.
        var statistics = new LabourCostLineageStatistics(
            ItemCount: facts.Length,
            EmployerCount: facts.Select(a => a.EmployerId).Distinct().Count(),
            EmployerIds: facts.Select(a => a.EmployerId).Distinct().OrderBy(a => a).ToArray(),
            EmployeeCount: facts.Select(a => a.EmployeeId).Distinct().Count(),
            SessionCount: facts.Where(a => a.Provenance.SessionId is not null)
                .Select(a => a.Provenance.SessionId!.Value).Distinct().Count(),
            PayslipCount: facts.Where(a => a.Provenance.PayslipId is not null)
                .Select(a => a.Provenance.PayslipId!.Value).Distinct().Count(),
            PayslipItemCount: facts.Where(a => a.Provenance.PayslipItemId is not null)
                .Select(a => a.Provenance.PayslipItemId!.Value).Distinct().Count(),
            MissingWorkDateCount: facts.Count(a => a.WorkDate is null),
            MissingSessionCount: facts.Count(a => a.Provenance.SessionId is null),
            MissingPayslipItemCount:
                facts.Count(a => a.Provenance.PayslipItemId is null),
            UnallocatedActivityCount: facts.Count(a => a.ActivityId is null),
            UnallocatedLocationCount: facts.Count(a => a.LocationId is null),
            FirstWorkDate: dates.Length == 0 ? null : dates.Min(),
            LastWorkDate: dates.Length == 0 ? null : dates.Max(),
            PostedFallbackRowsIndistinguishable:
                context.Stage == LabourCostSourceStage.CommittedPayroll &&
                context.DateBasis == LabourCostDateBasis.WorkDateOrPayPeriodEndFallback,
            WarningCounts: warnings);

        return new LabourCostShadowDiagnostic(
            DiagnosticVersion,
            period,
            diagnosticContext,
            sourceFingerprint,
            statistics,
            LabourCostCompatibility.ComparePayItems(sourceSnapshot, diagnosticContext),
            context.ObservedAt);
    }

    /// <summary>
    /// Joins each item's fields with '|' (nulls become empty, invariant culture), sorts the lines
    /// ordinally, joins them with newlines and returns the SHA-256 as 64 lowercase hex characters;
    /// the sort makes a reordered batch hash the same.
    /// </summary>
    public static string CreateFingerprint(IEnumerable<PayItemFlat> payItems)
    {
        ArgumentNullException.ThrowIfNull(payItems);

        var material = payItems
            .Select(a => string.Join(
                '|',
                a.PayslipItemId,
                a.PayslipId,
                a.EmployeeId,
                a.ContractorId,
                Format(a.SourceContractorId),
                a.CostTypeId,
                Format(a.ActivityId),
                Format(a.LocationId),
                a.WorkDate?.ToString(
                    "O",
                    CultureInfo.InvariantCulture) ?? string.Empty,
                Format(a.SessionId),
                Format(a.Quantity),
                Format(a.Rate),
                a.Cost.ToString(CultureInfo.InvariantCulture),
                Format(a.HoursWorked),
                a.SourceDescription ?? string.Empty))
            .OrderBy(a => a, StringComparer.Ordinal)
            .ToArray();

        var bytes = SHA256.HashData(
            Encoding.UTF8.GetBytes(string.Join("\n", material)));

        return Convert.ToHexStringLower(bytes);
    }

    /// <summary>
    /// A null becomes an empty field, so null and absent values fingerprint alike.
    /// </summary>
    private static string Format(int? value) =>
        value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;

    private static string Format(decimal? value) =>
        value?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
}
