/*
 * Queued command to process payroll for one pay period, holding the period start, an optional
 * payment date and optional contractor expectations. The fields are readonly and set only through
 * the constructors. The JsonConstructor attribute makes Newtonsoft.Json use the four-argument
 * constructor, so ExpectedContractors survives deserialisation.
 */
using System;
using Newtonsoft.Json;
using Yummy.Types;

namespace Yummy.Payroll
{
    public class ProcessPayrollCommand : IYummyQueuedCommand
    {
        private readonly Guid id;
        private readonly DateTime payPeriodStart;
        private readonly DateTime? paymentDate;
        private readonly PayrollEmployeeContractorExpectation[] expectedContractors;

        /// <summary>
        /// Leaves ExpectedContractors null, so code reading it must allow for null.
        /// </summary>
        public ProcessPayrollCommand(Guid id, DateTime payPeriodStart, DateTime? paymentDate)
            : this(id, payPeriodStart, paymentDate, null)
        {
        }

        [JsonConstructor]
        public ProcessPayrollCommand(
            Guid id,
            DateTime payPeriodStart,
            DateTime? paymentDate,
            PayrollEmployeeContractorExpectation[] expectedContractors)
        {
            this.id = id;
            this.payPeriodStart = payPeriodStart;
            this.paymentDate = paymentDate;
            this.expectedContractors = expectedContractors;
        }

        /// <summary>
        /// Each call creates a new event Guid and passes the command's id as a separate value. The
        /// payment date and contractor expectations are not carried into the event.
        /// </summary>
        public PayrollProcessedEvent Accept(
            DateTimeOffset processStart,
            DateTimeOffset processEnd)
            => new(Guid.NewGuid(), this.id, this.payPeriodStart, processStart, processEnd);

        public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<ProcessPayrollCommand>.Create(this, orgCode, username, stationName, null);

        public Guid Id { get => id; }
        public DateTime PayPeriodStart => payPeriodStart;
        public DateTime? PaymentDate => paymentDate;
        public PayrollEmployeeContractorExpectation[] ExpectedContractors => expectedContractors;
    }
}
