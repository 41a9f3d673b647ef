/*
 * Carries a request to extend an employee's employment and set pay terms; Envelop wraps it for
 * transport, and Accept turns it into the matching event, cutting each date to midnight.
 */
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Declares two permissions, people.modify and people.payroll, where the pay anchor command
/// declares only people.payroll.
/// </summary>
[CommandPermission("people.modify")]
[CommandPermission("people.payroll")]
public sealed record ExtendEmploymentAndSetPaySetupCommand(
    Guid Id,
    int EmployeeId,
    DateTime EmploymentStartDate,
    DateTime NewTerminationDate,
    DateTime PayEffectiveDate,
    int ContractorId,
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? HourlyRateBase)
        : IYummyCommand
{
    /// <summary>
    /// Accept copies every field unchanged except the three dates, so a start entered at 14:30
    /// reaches the event as midnight of the same day.
    /// </summary>
    public IEnvelope Envelop(
        string orgCode,
        string username,
        string stationName)
        => Envelope<ExtendEmploymentAndSetPaySetupCommand>.Create(
            this,
            orgCode,
            username,
            stationName);

    /// <summary>
    /// Convert calendar inputs to date-only business domain values at the
    /// command seam.
    /// </summary>
    public EmploymentExtendedAndPaySetupSetEvent Accept()
        => new(
            Id,
            EmployeeId,
            EmploymentStartDate.Date,
            NewTerminationDate.Date,
            PayEffectiveDate.Date,
            ContractorId,
            TaxType,
            EmploymentBasis,
            ClassificationLevel,
            HourlyRateBase);
}
