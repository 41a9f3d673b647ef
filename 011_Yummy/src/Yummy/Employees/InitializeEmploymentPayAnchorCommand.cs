/*
 * Requests that an employee's pay anchor be initialized; Envelop wraps it for transport and Accept
 * yields the initialized event.
 */
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

[CommandPermission("people.payroll")]
public sealed record InitializeEmploymentPayAnchorCommand(
    Guid Id,
    int EmployeeId,
    DateTime EmploymentStartDate,
    int ContractorId)
        : IYummyCommand
{
    public IEnvelope Envelop(
        string orgCode,
        string username,
        string stationName)
        => Envelope<InitializeEmploymentPayAnchorCommand>.Create(
            this,
            orgCode,
            username,
            stationName);

    /// <summary>
    /// Truncates the start date with DateTime.Date, keeping its Kind, so 09:00 and 23:59 on one day
    /// give the same event date; other fields pass through.
    /// </summary>
    public EmploymentPayAnchorInitializedEvent Accept()
        => new(
            Id,
            EmployeeId,
            EmploymentStartDate.Date,
            ContractorId);
}
