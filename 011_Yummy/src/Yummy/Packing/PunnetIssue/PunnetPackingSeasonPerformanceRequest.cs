
/*
 * Request carrying season and query date ranges.
 */
namespace Yummy.Packing.PunnetIssue;

/// <summary>
/// Location and employer filters default to null when omitted.
/// </summary>
public record PunnetPackingSeasonPerformanceRequest(
    DateTime SeasonStartDate,
    DateTime SeasonEndDate,
    DateTime StartDate,
    DateTime EndDate,
    int[]? LocationIds = null,
    int[]? EmployerIds = null);
