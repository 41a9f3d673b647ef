/*
 * Fetches employee report data from the web API under the employeereport route. Each method turns
 * its arguments into URL segments, writes dates as yyyy-MM-dd and passes a timeout argument of 30.
 * The accumulated-hours report is read with proto serialisation and the rest with Newton.
 */
using Yummy.Employees;
using Yummy.Serialisation;
using Yummy.Types;

namespace Yummy.Client.Employees;

public class EmployeeReportWebQuery : IEmployeeReportQuery
{
  private const string path = "employeereport";
  private readonly YummyWebApiClient webapi;

  public EmployeeReportWebQuery(YummyWebApiClient api)
  {
    this.webapi = api;
  }

  /// <summary>
  /// This method awaits, while the others return the client task directly; the caller gets the same
  /// ResultMessage either way.
  /// </summary>
  public async Task<ResultMessage<IEnumerable<AccumulatedHoursRecord>>> GetAccumulatedHoursAsync(
    DateTime asOfDate, int hourLimit, int daysInPeriod)
  {
    return await this.webapi.GetExpectResultMessageAsync<IEnumerable<AccumulatedHoursRecord>>(
      $"{EmployeeReportWebQuery.path}/accumulatedhours/{asOfDate:yyyy-MM-dd}/{hourLimit}/{daysInPeriod}",
      SerializationMethod.Proto, 30);
  }

  public Task<ResultMessage<IEnumerable<EmployeeExpiryRecord>>> GetExpiring(int days)
  {
    return this.webapi.GetExpectResultMessageAsync<IEnumerable<EmployeeExpiryRecord>>(
      $"{EmployeeReportWebQuery.path}/expiring/{days}", SerializationMethod.Newton, 30);
  }

  public Task<ResultMessage<IEnumerable<EmployeePayVarsReport>>> GetPayVars(DateTime asOfDate)
  {
    return this.webapi.GetExpectResultMessageAsync<IEnumerable<EmployeePayVarsReport>>(
      $"{EmployeeReportWebQuery.path}/payvars/{asOfDate:yyyy-MM-dd}",
      SerializationMethod.Newton, 30);
  }

  /// <summary>
  /// The employee IDs travel in the POST body rather than the URL, so only the two period bounds
  /// appear as path segments.
  /// </summary>
  public Task<ResultMessage<IEnumerable<EmployeeWeeklyHoursRecord>>> GetWeeklyHoursAsync(
    DateTime periodStart, DateTime periodEnd, int[] employeeIds)
  {
    return this.webapi.PostAsync<IEnumerable<int>, IEnumerable<EmployeeWeeklyHoursRecord>>(
      $"{EmployeeReportWebQuery.path}/weeklyhours/{periodStart:yyyy-MM-dd}/{periodEnd:yyyy-MM-dd}",
      employeeIds, SerializationMethod.Newton, 30);
  }
}
