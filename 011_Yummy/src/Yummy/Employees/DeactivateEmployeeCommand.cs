using System;
using Yummy.Types;

namespace Yummy.Employees
{
    /// <summary>
    /// Deactivate Employee command.
    /// </summary>
    public class DeactivateEmployeeCommand : IYummyCommand
    {
        private readonly Guid id;
        private readonly int employeeId;
        private readonly string reason;

        /// <summary>
        /// DeactivateEmployeeCommand - Deactivate Employee Pattern Base
        /// </summary>
        /// <param name="id">System generated ID. This is an internal ID used to track packages of operations.</param>
        /// <param name="employeeId">Employee ID of the employee to be deactivated</param>
        /// <param name="reason">Reason for deactivation (e.g. "Termination", "Resignation", "Retrenchment")</param>
        public DeactivateEmployeeCommand(Guid id, int employeeId, string reason)
        {
            this.id = id;
            this.employeeId = employeeId;
            // Reason is stored as given, with no check for null or empty.
            this.reason = reason;
        }

        /// <summary>
        /// Envelopes the IYummyCommand with execution context (user, station, timestamp)
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<DeactivateEmployeeCommand>.Create(this, orgCode, username, stationName);
        }

        /// <summary>
        /// Aggregate function that responds to a command request and returns an event.
        /// Note this uses a new, unique GUID identifier to distinguish the event from its command source.
        /// </summary>
        public EmployeeDeactivatedEvent Accept()
        {
            // A fresh Guid is used, so the event Id never equals the command Id; correlating the
            // two needs the envelope or employee ID.
            return new EmployeeDeactivatedEvent(
                Guid.NewGuid(),
                this.employeeId,
                this.reason
            );
        }

        // Getter methods
        public String Reason => this.reason;
        public Guid Id => this.id;
        public int EmployeeId => this.employeeId;
    }
}
