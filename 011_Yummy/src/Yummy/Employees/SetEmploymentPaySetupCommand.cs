/*
 * Carries a people.payroll request to set an employee's pay setup (tax type, employment basis,
 * classification level and an optional base hourly rate) from an effective date. Envelop wraps it
 * with caller context. Accept runs the four pay values through EmploymentPaySetup.Normalize and
 * builds the updated event from the result.
 */
using System.Runtime.CompilerServices;
using Talredex.Security;
using Talredex.Workplace.Employment;
using Yummy.Types;

namespace Yummy.Employees;

[CommandPermission("people.payroll")]
public sealed record SetEmploymentPaySetupCommand(
    Guid Id,
    int EmployeeId,
    DateTime EffectiveDate,
    string TaxType,
    string EmploymentBasis,
    string ClassificationLevel,
    decimal? HourlyRateBase,
    int ExpectedContractorId,
    int? ExpectedEmployerId,
    DateTime ExpectedEmploymentStartDate) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // Passes aggregateId: null, so the envelope gets no explicit id from the command.
        return Envelope<SetEmploymentPaySetupCommand>.Create(
            this,
            orgCode,
            username,
            stationName,
            aggregateId: null);
    }

    public EmploymentVarsUpdatedEvent Accept()
    {
        // The event takes its pay values from this normalized setup, not from the raw command
        // fields.
        var setup = new EmploymentPaySetup(
                TaxType,
                EmploymentBasis,
                ClassificationLevel,
                HourlyRateBase)
            .Normalize();

        return new EmploymentVarsUpdatedEvent(
            Id,
            EmployeeId,
            EffectiveDate.Date,
            setup.TaxType,
            setup.EmploymentBasis,
            setup.ClassificationLevel,
            setup.HourlyRateBase
        );
    }
}
