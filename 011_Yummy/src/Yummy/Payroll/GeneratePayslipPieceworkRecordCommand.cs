/*
 * Command that, when accepted, yields a piecework-record-generated event copying its payslip,
 * employee and pay-period values, on event stream 90. Its envelope is created with no extra Guid.
 */
using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    public record GeneratePayslipPieceworkRecordCommand(Guid Id, int PayslipId, int EmployeeId, DateTime PayPeriodStart, DateTime PayPeriodEnd) : IYummyCommand
    {
        public PayslipPieceworkRecordGeneratedEvent Accept()
        {
            return new PayslipPieceworkRecordGeneratedEvent(
                Id,
                PayslipId,
                EmployeeId,
                PayPeriodStart,
                PayPeriodEnd,
                90);
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<GeneratePayslipPieceworkRecordCommand>.Create(this, orgCode, username, stationName, null);
        }
    }
}
