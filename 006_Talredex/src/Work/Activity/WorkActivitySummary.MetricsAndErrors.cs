/*
 * Immutable data records for per-session piecework totals, labelled metric values, employee
 * rankings and per-organisation error messages; they hold no logic and their init-only properties
 * are set once in object initializers.
 */
namespace Talredex.Work.Activity;

/// <summary>Piecework metrics for a work session.</summary>
public record WorkSessionPiecework
{
    public decimal TotalQuantity { get; init; }
    public decimal? UnitsPerHour { get; init; }
    public decimal? PieceValuePerHour { get; init; }
    public decimal? ProductivityScore { get; init; }
    /// <summary>
    /// Defaults to an empty array, so readers see no units rather than null when none are set.
    /// </summary>
    public WorkPieceUnitTotal[] Units { get; init; } = [];
}

public record WorkPieceUnitTotal
{
    public int? UnitId { get; init; }
    public string UnitName { get; init; } = "";
    public string? VariantName { get; init; }
    public decimal Quantity { get; init; }
    public decimal PayableQuantity { get; init; }
    /// <summary>
    /// Has no initializer, so it stays null unless set, unlike UnitName.
    /// </summary>
    public string PayBy { get; init; }
}

public record WorkMetric
{
    public string Code { get; init; } = "";
    public string Label { get; init; } = "";
    public decimal Value { get; init; }
    /// <summary>
    /// Like PayBy, this stays null unless an initializer sets it.
    /// </summary>
    public string Unit { get; init; }
}

public record WorkRanking
{
    public int Rank { get; init; }
    public int EmployeeId { get; init; }
    public string Name { get; init; } = "";
    public decimal UnitsPerHour { get; init; }
    public string UnitName { get; init; } = "";
}

public record WorkActivityError
{
    public string OrganisationCode { get; init; }
    public int? SessionId { get; init; }
    public string Message { get; init; } = "";
}
