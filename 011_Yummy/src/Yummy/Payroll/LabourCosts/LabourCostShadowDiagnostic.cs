/*
 * Joins lineage statistics and a compatibility result with their period, context and input
 * fingerprint, stamped with a build time.
 */
namespace Yummy.Payroll.LabourCosts;

public sealed record LabourCostShadowDiagnostic(
    string DiagnosticVersion,
    LabourCostShadowPeriod Period,
    LabourCostFactContext Context,
    string InputFingerprint,
    LabourCostLineageStatistics Lineage,
    LabourCostCompatibilityResult Compatibility,
    DateTimeOffset BuiltAt);
