/*
 * Event record saying a classification level applies to several employees from an effective date;
 * Envelop wraps it and passes Id as the last argument.
 */
namespace Yummy.Employees;

using System;
using Yummy.Types;

public record EmployeeLevelSetEvent(
    Guid Id,
    int[] EmployeeIds,
    string ClassificationLevel,
    DateTime EffectiveDate,
    bool Purge,
    int EventStream = 10) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) => 
        Envelope<EmployeeLevelSetEvent>.Create(this, orgCode, username, stationName, Id);
}
