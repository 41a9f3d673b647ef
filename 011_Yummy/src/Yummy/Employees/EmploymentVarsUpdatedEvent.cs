using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Event emitted when employment variables are updated for an employee.
/// </summary>
public record EmploymentVarsUpdatedEvent(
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
  /// Same envelope shape as the added event; only the record type inside differs.
  /// </summary>
  public IEnvelope Envelop(string orgCode, string username, string stationName)
  {
    return Envelope<EmploymentVarsUpdatedEvent>.Create(this, orgCode, username, stationName);
  }
}
