/*
 * Captures which reporting lenses are switched on and which one opens by default, and Validate
 * checks that the two agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Yummy.Work.Reporting;

public sealed record WorkReportIntent(
    WorkReportLens DefaultLens,
    IReadOnlyList<WorkReportLens> EnabledLenses)
{
    public void Validate()
    {
        if (EnabledLenses is null || EnabledLenses.Count == 0)
            throw new InvalidOperationException("At least one Work reporting lens must be enabled.");
        // The default has to be one of the enabled lenses.
        if (!EnabledLenses.Contains(DefaultLens))
            throw new InvalidOperationException("The default Work reporting lens must be enabled.");
    }
}
