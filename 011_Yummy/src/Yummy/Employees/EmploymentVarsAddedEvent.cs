using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Event emitted when employment variables are added for an employee.
/// </summary>
public record EmploymentVarsAddedEvent(
  Guid Id,
  int EmployeeId,
  DateTime EffectiveDate,
  string TaxType,
  string EmploymentBasis,
  string ClassificationLevel,
  decimal? HourlyRateBase,
  int EventStream = 10) : IYummyEvent
{
  /// <summary>
  /// Envelope carries organisation, user and station; the event fields hold none of them.
  /// </summary>
  public IEnvelope Envelop(string orgCode, string username, string stationName)
  {
    return Envelope<EmploymentVarsAddedEvent>.Create(this, orgCode, username, stationName);
  }
}
