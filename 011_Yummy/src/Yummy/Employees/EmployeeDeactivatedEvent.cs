using System;
using Yummy.Types;

namespace Yummy.Employees
{
    public class EmployeeDeactivatedEvent : IYummyEvent
    {
        private readonly Guid id;
        private readonly int employeeId;
        private readonly string reason;

        /// <summary>
        /// EmployeeDeactivatedEvent - Employee Deactivated Pattern Base
        /// </summary>
        /// <param name="id">System generated ID</param>
        /// <param name="employeeId">Employee ID</param>
        /// <param name="reason">Reason for deactivation</param>
        public EmployeeDeactivatedEvent(Guid id, int employeeId, string reason)
        {
            // The reason is copied from the deactivate command unchanged, so null or free text
            // passes straight through.
            this.id = id;
            this.employeeId = employeeId;
            this.reason = reason;
        }

        /// <summary>
        /// Envelops the IYummyEvent with execution context
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<EmployeeDeactivatedEvent>.Create(this, orgCode, username, stationName);
        }

        // Getter methods
        public Guid Id => this.id;
        public String Reason => this.reason;
        public int EmployeeId => this.employeeId;
        /// <summary>
        /// Fixed at 10 to keep deactivations on the same stream as activations.
        /// </summary>
        public int EventStream => 10; // Default event stream
    }
}
