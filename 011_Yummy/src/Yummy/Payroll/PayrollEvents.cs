/*
 * Payroll-stream events and a finalise command, each able to wrap itself in an envelope with the
 * caller's org code, username and station name. Each event defaults its EventStream to the payroll
 * stream; the command has none. The processed and payslip-saved events pass null as the envelope's
 * last argument, while the rename event and the command pass a new Guid.
 */
using System;
using Yummy.Types;

namespace Yummy.Payroll
{
    /// <summary>
    /// A pay run was processed; CommandId is the ProcessPayrollCommand that started it.
    /// </summary>
    public record PayrollProcessedEvent(Guid Id, Guid CommandId, DateTime PayPeriodStart, DateTimeOffset ProcessStart,
        DateTimeOffset ProcessEnd, int EventStream = YummyEventStreams.Payroll) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<PayrollProcessedEvent>.Create(this, orgCode, username, stationName, null);
    }

    /// <summary>
    /// The whole Payslip travels with the event, its lines included, not just its id.
    /// </summary>
    public record PayslipChangesSavedEvent(Guid Id, Payslip Payslip, int EventStream = YummyEventStreams.Payroll) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<PayslipChangesSavedEvent>.Create(this, orgCode, username, stationName, null);
    }

    public record AccountRenamedEvent(Guid Id, int AccountId, string OldName, string NewName, int EventStream = YummyEventStreams.Payroll) : IYummyEvent
    {
        /// <summary>
        /// A new Guid is made on each call, so enveloping the same event twice passes two different
        /// values.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<AccountRenamedEvent>.Create(this, orgCode, username, stationName, Guid.NewGuid());
    }

    /// <summary>
    /// Marks a payslip final, so it is paid and reported as it stands (see UnfinalisePayslipCommand).
    /// </summary>
    public class FinalisePayslipCommand : IYummyCommand
    {
        public Guid Id { get; set; }

        public int PayslipId { get; set; }

        /// <summary>
        /// Both values are set here, but the public setters still let either be changed afterwards.
        /// </summary>
        public FinalisePayslipCommand(Guid id, int payslipId)
        {
            Id = id;
            PayslipId = payslipId;
        }
        public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<FinalisePayslipCommand>.Create(this, orgCode, username, stationName, Guid.NewGuid());
    }
}
