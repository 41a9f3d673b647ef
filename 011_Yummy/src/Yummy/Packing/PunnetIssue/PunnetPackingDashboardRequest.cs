/*
 * Dashboard query input: a start and end date, plus optional location and employer ID lists that
 * default to null.
 */
namespace Yummy.Packing.PunnetIssue;

public record PunnetPackingDashboardRequest(
   DateTime StartDate,
   DateTime EndDate,
   int[]? LocationIds = null,
   int[]? EmployerIds = null
);
