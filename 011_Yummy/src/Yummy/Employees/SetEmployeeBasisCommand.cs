/*
 * Command asking for a basis to be set for several employees. Accept turns it into the matching
 * event with the same five values, and EventStream takes its default of 10.
 */
using Yummy.Types;

namespace Yummy.Employees;

public record SetEmployeeBasisCommand(Guid Id, int[] EmployeeIds, string Basis, DateTime EffectiveDate, bool Purge) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) => 
        Envelope<SetEmployeeBasisCommand>.Create(this, orgCode, username, stationName, Id);

    public EmployeeBasisSetEvent Accept() => new(Id, EmployeeIds, Basis, EffectiveDate, Purge);
}
