/*
 * Event record saying a basis applies to several employees from an effective date; Envelop wraps
 * it and passes Id as the last argument.
 */
namespace Yummy.Employees;

using System;
using Yummy.Types;

public record EmployeeBasisSetEvent(
    Guid Id,
    int[] EmployeeIds,
    string Basis,
    DateTime EffectiveDate,
    bool Purge,
    int EventStream = 10) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) => 
        Envelope<EmployeeBasisSetEvent>.Create(this, orgCode, username, stationName, Id);
}
