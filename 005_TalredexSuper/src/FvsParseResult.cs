// =============================================================================
// SAFF — THE CONTRACTOR SUPERANNUATION FUND MODULE
// =============================================================================
// NAMESPACE:   Talredex.Super
// =============================================================================
// PURPOSE:     Result of parsing the ATO Fund Validation Service CSV.
// DEPENDENCIES: None
// NOTES:       Error non-null means the whole file is unusable — the importer
//              refuses it outright rather than half-applying it.
// =============================================================================

using System.Collections.Generic;

namespace Talredex.Super;

public record FvsParseResult(
    IReadOnlyList<SuperFundCatalogRecord> Records,
    int SkippedLines,
    string? Error)
{
    /// <summary>
    /// A failed result always has no records and zero skipped lines, so callers should check Error
    /// before reading the counts.
    /// </summary>
    public static FvsParseResult Failed(string error) => new([], 0, error);
}
