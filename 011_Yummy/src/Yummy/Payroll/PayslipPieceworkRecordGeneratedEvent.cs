/*
 * Event for a generated piecework record on a payslip. EventStream defaults to 90, the same value
 * the command's Accept passes, and the envelope gets null as its final argument.
 */
using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    public record PayslipPieceworkRecordGeneratedEvent(Guid Id, int PayslipId, int EmployeeId, DateTime PayPeriodStart, DateTime PayPeriodEnd, int EventStream = 90) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<PayslipPieceworkRecordGeneratedEvent>.Create(this, orgCode, username, stationName, null);
        }
    }
}
