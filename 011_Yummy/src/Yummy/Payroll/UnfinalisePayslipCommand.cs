/*
 * Command naming the payslip to unfinalise by its id. It has no Accept method here, and each
 * Envelop call passes a fresh Guid.
 */
using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    public class UnfinalisePayslipCommand : IYummyCommand
    {
        public Guid Id { get; set; }

        public int PayslipId { get; set; }
        
        public UnfinalisePayslipCommand(Guid id, int payslipId)
        {
            Id = id;
            PayslipId = payslipId;
        }
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<UnfinalisePayslipCommand>.Create(this, orgCode, username, stationName, Guid.NewGuid());
    }
}
