using Yummy.List;
using Yummy.Types;

namespace Yummy.Sales;

/// <summary>
/// The trays and sales of one punnet type in one week.
/// </summary>
public record PunnetSaleWeek(YummyWeek Week, int PunnetTypeId, int TrayCount, decimal Sales);

/// <summary>
/// One week of sales laid out over the punnet types given, paired by index.
/// </summary>
public record PunnetSaleWeekMatrix(YummyWeek Week, PunnetType[] PunnetTypes, int[] TrayCounts, decimal[] Sales);

/// <summary>
/// One week's sold fruit split into premium, B grade and seconds: the kgs the trays of each hold
/// and what the priced ones fetched.
/// </summary>
public record PackoutWeek(YummyWeek Week, double KgsPremium, double KgsBGrade, double KgsSeconds,
    decimal SalesPremium, decimal SalesBGrade, decimal SalesSeconds);

/// <summary>
/// One week's sale charges by kind: freight, royalties, and every other charge together.
/// </summary>
public record SaleChargesWeek(YummyWeek Week, decimal Freight, decimal Royalties, decimal Other);
