namespace Yummy.Employees;

using System;
using Talredex.Schema;
using Yummy.Types;
using Talredex.Security;
using Microsoft.Extensions.Logging;

/// <summary>
/// Command to materialize a legacy employment record for an employee.
/// </summary>
[Schema("Yummy People MaterializeLegacyEmploymentCommand 5 10aef1881b7ebe22cd370e83c29c183b")]
[CommandPermission("people.modify", false)]
[CommandPermission("people.payroll", false)]
public sealed record MaterializeLegacyEmploymentCommand(
    Guid Id,
    int EmployeeId,
    DateTime AsOfDate
) : IYummyCommand
{
    /// <inheritdoc />
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // Wraps this command with the organisation, user and station; the record itself carries
        // none of them.
        return Envelope<MaterializeLegacyEmploymentCommand>.Create(this, orgCode, username, stationName);
    }

    /// <summary>
    /// Translate the command to an event.
    /// </summary>
    public LegacyEmploymentMaterializedEvent Accept()
    {
        // AsOfDate.Date drops the time of day, so a command sent at 2024-03-05 14:30 yields an
        // event dated 2024-03-05 00:00, and two requests on the same day give the same date.
        return new(
            Id,
            EmployeeId,
            AsOfDate.Date
        );
    }
}

/// <summary>
/// Event indicating that a legacy employment record was materialized.
/// </summary>
[Schema("Yummy People LegacyEmploymentMaterializedEvent 5 4141843f0b4749d1cc67716dbc1ec9b6")]
public sealed record LegacyEmploymentMaterializedEvent(
    Guid Id,
    int EmployeeId,
    DateTime AsOfDate,
    int EventStream = 10
) : IYummyEvent
{
    /// <inheritdoc />
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // EventStream defaults to 10, the same stream as EmploymentBeganEvent.
        return Envelope<LegacyEmploymentMaterializedEvent>.Create(this, orgCode, username, stationName);
    }
}
