/*
 * Holds a request to clear custom rates for a list of employees as of a date, and can wrap itself
 * or produce its event.
 */
using System;
using Yummy.Types;

namespace Yummy.Employees;


public record ClearCustomRateCommand(Guid Id, int[] EmployeeIds, DateTime AsOfDate) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName)
    {
        // Id serves as both the command id and the envelope id.
        return Envelope<ClearCustomRateCommand>.Create(this, orgCode, username, stationName, Id);
    }

    public CustomRateClearedEvent Accept()
    {
        return new CustomRateClearedEvent(Id, EmployeeIds, AsOfDate, 10);
    }
}
