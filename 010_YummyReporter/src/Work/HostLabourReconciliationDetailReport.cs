/*
 * Pairs a Host labour cost reconciliation source with its detail rows and checks that both are
 * present.
 */
using System;
using System.Collections.Generic;

using Yummy.Work.Reporting;

namespace Yummy.Reporter.Work;

public sealed record HostLabourReconciliationDetailReport(
    HostLabourCostReconciliationSource Source,
    IReadOnlyList<HostLabourReconciliationDetailRow> Rows
)
{
    public void Validate()
    {
        Source?.Validate();
        // Source validates itself first, so its own error comes before this one; an empty Rows
        // list still passes.
        if (Source is null || Rows is null)
            throw new InvalidOperationException(
                "A complete Host labour discrepancy detail report is required.");
    }
}
