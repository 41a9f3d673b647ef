namespace Yummy.Payroll;

/// <summary>
/// The rate a piece-work unit was paid at in one work session: the session's day, division,
/// location and activity, the unit, the payable quantity and the rate per unit of the variant it
/// is paid by. A unit with nothing payable has no rate. Id is -1 for a rate worked out from the
/// sessions rather than stored.
/// </summary>
public record PieceRate(int Id, DateTime WorkDate, string DivisionCode, string DivisionName,
    int LocationId, string LocationName, int ActivityId, string ActivityName,
    string? SessionTitle, string? UnitName, decimal Quantity,
    decimal? Rate, int PayBy, string? PayByName, decimal? ApprovedRate, string? ApprovedBy, DateTimeOffset? ApprovedAt);
