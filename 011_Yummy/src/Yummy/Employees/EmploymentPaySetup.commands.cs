/*
 * Two commands turn pay setup input into events: scheduling yields an added event and correcting
 * yields an updated event. Each Accept builds an EmploymentPaySetup from the four pay fields and
 * takes its Normalize result. Id and EmployeeId are copied unchanged, and the effective date is
 * cut to midnight. Envelop wraps the command with org, user and station.
 */
using Talredex.Security;
using Talredex.Workplace.Employment;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Both commands carry the same permission string, so scheduling and correcting are gated alike.
/// </summary>
[CommandPermission("people.payroll")]
public sealed record ScheduleEmploymentPaySetupCommand(
    Guid Id, 
    int EmployeeId,
    DateTime EffectiveDate,
    string TaxType, 
    string EmploymentBasis, 
    string ClassificationLevel,
    decimal? HourlyRateBase)  : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<ScheduleEmploymentPaySetupCommand>.Create(this, orgCode, username, stationName);
    
    public EmploymentVarsAddedEvent Accept()
    {
        // The event takes its pay fields from the normalized setup, not from the raw command
        // properties.
        var normalized = new EmploymentPaySetup(TaxType, EmploymentBasis, ClassificationLevel, HourlyRateBase)
            .Normalize();

        // The .Date call drops the time of day, so an effective date at 14:30 becomes 00:00 of
        // that day.
        return new EmploymentVarsAddedEvent(
            Id: this.Id,
            EmployeeId: this.EmployeeId,
            EffectiveDate:   this.EffectiveDate.Date,
            TaxType: normalized.TaxType,
            EmploymentBasis: normalized.EmploymentBasis,
            ClassificationLevel: normalized.ClassificationLevel,
            HourlyRateBase: normalized.HourlyRateBase);
    }
}


[CommandPermission("people.payroll")]
public sealed record CorrectEmploymentPaySetupCommand(
    Guid Id, 
    int EmployeeId,
    DateTime EffectiveDate,
    string TaxType, 
    string EmploymentBasis, 
    string ClassificationLevel,
    decimal? HourlyRateBase)  : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
        => Envelope<CorrectEmploymentPaySetupCommand>.Create(this, orgCode, username, stationName);
    
    public EmploymentVarsUpdatedEvent Accept()
    {
        // This follows the same normalization path as scheduling; only the resulting event type
        // differs.
        var normalized = new EmploymentPaySetup(TaxType, EmploymentBasis, ClassificationLevel, HourlyRateBase)
            .Normalize();

        return new EmploymentVarsUpdatedEvent(
            Id: this.Id,
            EmployeeId: this.EmployeeId,
            EffectiveDate:   this.EffectiveDate.Date,
            TaxType: normalized.TaxType,
            EmploymentBasis: normalized.EmploymentBasis,
            ClassificationLevel: normalized.ClassificationLevel,
            HourlyRateBase: normalized.HourlyRateBase);
    }
}
