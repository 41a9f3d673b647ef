namespace Yummy.Employees;

using System;
using Talredex.Schema;
using Yummy.Types;
using Talredex.Security;
using Microsoft.Extensions.Logging;

/// <summary>
/// Command to create a new employment record for an employee.
/// </summary>
[Schema("Yummy People BeginEmployment 5 87cf66276623b83595e9eb7476e2a2a8")]
[CommandPermission("people.modify", false)]
[CommandPermission("people.payroll", false)]
public record BeginEmploymentCommand(
    Guid Id,
    int EmployeeId,
    DateTime StartDate,
    int ContractorId,
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? HourlyRateBase
) : IYummyCommand
{
    /// <inheritdoc />
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // Wraps this command with the organisation, user and station so it travels with its caller
        // context; the record itself carries none of them.
        return Envelope<BeginEmploymentCommand>.Create(this, orgCode, username, stationName);
    }

    /// <summary>
    /// Translate the command to an event.
    /// </summary>
    public EmploymentBeganEvent Accept()
    {
        // Every field passes through unchanged, including a null HourlyRateBase, so the event
        // holds exactly what was requested; EventStream is left at its default of 10.
        return new(
            Id,
            EmployeeId,
            StartDate,
            ContractorId,
            TaxType,
            EmploymentBasis,
            ClassificationLevel,
            HourlyRateBase
        );
    }
}

/// <summary>
/// Event indicating that an employment record was created.
/// This event is raised when the employee relationship begins.
/// </summary>
[Schema("Yummy People EmploymentBeganEvent 5 3158ecf9d1a467ac4292914e7a423968")]
public record EmploymentBeganEvent(
    Guid Id,
    int EmployeeId,
    DateTime StartDate,
    int ContractorId,
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? HourlyRateBase,
    int EventStream = 10
) : IYummyEvent
{
    /// <inheritdoc />
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // The event is enveloped the same way as its command, so both carry the same organisation,
        // user and station fields.
        return Envelope<EmploymentBeganEvent>.Create(this, orgCode, username, stationName);
    }
}
