/*
 * Command carrying a whole Payslip whose changes are to be saved. Accept wraps that same Payslip
 * in a saved event under a new Guid. Because the properties have public setters, the payslip can
 * be replaced before Accept.
 */
using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    public class SavePayslipChangesCommand : IYummyCommand
    {
        public Guid Id { get; set; }
        public Payslip Payslip { get; set; }

        public SavePayslipChangesCommand(Guid id, Payslip payslip)
        {
            Id = id;
            Payslip = payslip;
        }
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<SavePayslipChangesCommand>.Create(this, orgCode, username, stationName, null);
        
        public PayslipChangesSavedEvent Accept()
        {
            return new PayslipChangesSavedEvent(Guid.NewGuid(), Payslip);
        }
    }
}
