/*
 * Queued command to process payslips for a listed subset of employees within one pay period. It
 * has the same shape as the whole-payroll command plus EmployeeIds, and it has no Accept method.
 * Fields are readonly and set only through the constructors.
 */
using System;
using Newtonsoft.Json;
using Yummy.Types;

namespace Yummy.Payroll
{
    public class ProcessSomePayslipsCommand : IYummyQueuedCommand
    {
        private readonly Guid id;
        private readonly DateTime payPeriodStart;
        /// <summary>
        /// EmployeeIds returns this same array, so any change made through it is seen by the
        /// command.
        /// </summary>
        private readonly int[] employeeIds;
        private readonly DateTime? paymentDate;
        private readonly PayrollEmployeeContractorExpectation[] expectedContractors;

        /// <summary>
        /// Leaves ExpectedContractors null, so code reading it must allow for null.
        /// </summary>
        public ProcessSomePayslipsCommand(Guid id, DateTime payPeriodStart, int[] employeeIds, DateTime? paymentDate)
            : this(id, payPeriodStart, employeeIds, paymentDate, null)
        {
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor, which lets the contractor expectations round-trip
        /// through serialisation.
        /// </summary>
        [JsonConstructor]
        public ProcessSomePayslipsCommand(
            Guid id,
            DateTime payPeriodStart,
            int[] employeeIds,
            DateTime? paymentDate,
            PayrollEmployeeContractorExpectation[] expectedContractors)
        {
            this.id = id;
            this.payPeriodStart = payPeriodStart;
            this.employeeIds = employeeIds;
            this.paymentDate = paymentDate;
            this.expectedContractors = expectedContractors;
        }
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<ProcessSomePayslipsCommand>.Create(this, orgCode, username, stationName, null);

        public Guid Id { get => id; }
        public DateTime PayPeriodStart => payPeriodStart;
        public int[] EmployeeIds => employeeIds;
        public DateTime? PaymentDate => paymentDate;
        public PayrollEmployeeContractorExpectation[] ExpectedContractors => expectedContractors;
    }
}
