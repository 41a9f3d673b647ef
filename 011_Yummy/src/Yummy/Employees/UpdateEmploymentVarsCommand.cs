/*
 * Represents a request to change an employee's employment variables, which Envelop wraps with
 * organisation, user and station details, and which Accept copies field for field into an
 * EmploymentVarsUpdatedEvent.
 */
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Updates existing employment variables for an employee.
/// </summary>
[CommandPermission("people.payroll", false)]
public record UpdateEmploymentVarsCommand(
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
    return Envelope<UpdateEmploymentVarsCommand>.Create(this, orgCode, username, stationName);
  }

  public EmploymentVarsUpdatedEvent Accept()
  {
    // EventStream is omitted, so the event keeps its default of 10, the same stream the added
    // event uses.
    return new EmploymentVarsUpdatedEvent(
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
