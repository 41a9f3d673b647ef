using System;
using Yummy.Types;

namespace Yummy.Employees
{
    /// <summary>
    /// Compensating event — explicitly tells the system that the Custom Rate
    /// flag should be cleared for the listed employees.
    /// </summary>
    public record CustomRateClearedEvent(
        System.Guid Id,
        int[] EmployeeIds,
        DateTime AsOfDate,
        int EventStream = 10
    ) : IYummyEvent
    {
        /// <summary>
        /// Unlike most messages here, this passes its own Id to Envelope.Create, so the envelope
        /// carries the event's identifier.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<CustomRateClearedEvent>.Create(this, orgCode, username, stationName, Id);
        }
    }
}
