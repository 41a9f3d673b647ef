using System;
using Yummy.Types;

namespace Yummy.Employees
{
    public class EmployeeActivatedEvent : IYummyEvent
    {
        private readonly Guid id;
        private readonly int employeeId;

        /// <summary>
        /// EmployeeActivatedEvent - Employee Activated Pattern Base
        /// </summary>
        /// <param name="id">System generated ID</param>
        /// <param name="employeeId">Employee ID</param>
        public EmployeeActivatedEvent(Guid id, int employeeId)
        {
            // Both values are fixed at construction; the event is immutable.
            this.id = id;
            this.employeeId = employeeId;
        }

        /// <summary>
        /// Envelops the IYummyEvent with execution context
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<EmployeeActivatedEvent>.Create(this, orgCode, username, stationName);
        }

        /// <summary>
        /// Getter methods
        /// </summary>
        public Guid Id => this.id;
        public int EmployeeId => this.employeeId;
        /// <summary>
        /// Hard-coded to stream 10, matching the other employee events, so it cannot be overridden
        /// per instance.
        /// </summary>
        public int EventStream => 10; // Default event stream
    }
}
