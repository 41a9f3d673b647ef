using System;
using System.Collections.Generic;

namespace Yummy.Payroll.LabourCosts;
// The reconciliation diagnostic envelope comparing the live and committed labour-cost sources.
public sealed record LabourCostReconciliationDiagnostic(
    string DiagnosticVersion,
    // The employer scope of the diagnostic.
    LabourCostEmployerScope EmployerScope,
    // The calendar period the diagnostic covers.
    LabourCostShadowPeriod Period,
    // The live-source summary.
    LabourCostShadowDiagnostic LiveSource,
    // The committed-source summary.
    LabourCostShadowDiagnostic CommittedSource,
    // The reconciliation outcome.
    LabourCostReconciliationOutcome Outcome,
    // The bucketed comparison.
    IReadOnlyList<LabourCostReconciliationBucket> Buckets,
    // The instant the diagnostic was built.
    DateTimeOffset BuiltAt);
