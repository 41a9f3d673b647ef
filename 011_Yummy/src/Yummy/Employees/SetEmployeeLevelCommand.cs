/*
 * Command asking for a classification level to be set for several employees; Envelop passes Id as
 * the last argument.
 */
using Yummy.Types;

namespace Yummy.Employees;
public record SetEmployeeLevelCommand(Guid Id, int[] EmployeeIds, string ClassificationLevel, DateTime EffectiveDate, bool Purge) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) => 
        Envelope<SetEmployeeLevelCommand>.Create(this, orgCode, username, stationName, Id);

    /// <summary>
    /// Accept builds the matching event from the same five values, leaving EventStream at its
    /// default of 10.
    /// </summary>
    public EmployeeLevelSetEvent Accept() => new(Id, EmployeeIds, ClassificationLevel, EffectiveDate, Purge);
}
