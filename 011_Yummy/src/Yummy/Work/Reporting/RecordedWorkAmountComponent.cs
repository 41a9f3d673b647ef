namespace Yummy.Work.Reporting;

/// <summary>
/// One printable component of a worksheet amount. It deliberately contains no
/// employee, session, warehouse, contractor or source identity, so every
/// downstream report can copy it verbatim without creating its own pay formula.
/// </summary>
public sealed record RecordedWorkAmountComponent(
	string Layer,
	string Kind,
	string Description,
	string UnitName,
	string UnitMeasure,
	decimal? Quantity,
	decimal? Rate,
	decimal? Hours,
	decimal CalculatedAmount,
	decimal PayableAmount,
	decimal RoundingAdjustment,
	string Rule);
