/*
 * Represents a request to add an employee's employment variables, which Envelop wraps with
 * organisation, user and station details, and which Accept turns into an EmploymentVarsAddedEvent
 * with the same values.
 */
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Adds employment variables for an employee.
/// </summary>
[CommandPermission("people.payroll", false)]
public record AddEmploymentVarsCommand(
  Guid Id,
  int EmployeeId,
  DateTime EffectiveDate,
  string TaxType,
  string EmploymentBasis,
  string ClassificationLevel,
  decimal? HourlyRateBase) : IYummyCommand
{
  public IEnvelope Envelop(string orgCode, string username, string stationName)
  {
    return Envelope<AddEmploymentVarsCommand>.Create(this, orgCode, username, stationName);
  }

  public EmploymentVarsAddedEvent Accept()
  {
    // EventStream is not passed, so the event keeps its default of 10.
    return new EmploymentVarsAddedEvent(
      Id,
      EmployeeId,
      EffectiveDate,
      TaxType,
      EmploymentBasis,
      ClassificationLevel,
      HourlyRateBase
    );
  }
}
