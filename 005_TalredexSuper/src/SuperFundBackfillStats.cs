// =============================================================================
// SAFF — THE CONTRACTOR SUPERANNUATION FUND MODULE
// =============================================================================
// NAMESPACE:   Talredex.Super
// =============================================================================
// PURPOSE:     Result of seeding Contractors from the distinct USIs already
//              recorded against past super payments.
// DEPENDENCIES: None
// =============================================================================

namespace Talredex.Super;

/// <summary>
/// Counts from one backfill run over past super payments. DistinctUsis is how many different USIs
/// were found; the other counts are outcomes reported by the backfill itself.
/// </summary>
public record SuperFundBackfillStats(
    int DistinctUsis,
    int FundsCreated,
    int FundsValidated,
    int FundsUnresolved,
    int EmployeesLinked);
