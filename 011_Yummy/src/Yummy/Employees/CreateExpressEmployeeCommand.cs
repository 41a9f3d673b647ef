/*
 * An immutable command holding the data needed to create an express employee, set once in the
 * constructor and exposed through read-only properties. Envelop wraps the command with
 * organisation code, user and station through Envelope.Create. Once the caller has an employee
 * number, Accept turns the command into an ExpressEmployeeCreatedOperation. Date of birth and
 * passport number are not passed to that operation; they can only be read from this command.
 */
using System;
using Yummy.Types;

namespace Yummy.Employees
{
    /// <summary>
    /// Immediate express employee creation command.
    /// </summary>
    public class CreateExpressEmployeeCommand : IYummyCommand
    {
        /// <summary>
        /// Nothing here is validated, so null strings and null optional values are stored exactly
        /// as given.
        /// </summary>
        private readonly Guid id;
        private readonly string firstName;
        private readonly string lastName;
        private readonly string knownAs;
        private readonly int contractorId;
        private readonly DateTime? dateOfBirth;
        private readonly int? recruiterId;
        private readonly string passportNumber;

        public CreateExpressEmployeeCommand(
            Guid id,
            string firstName,
            string lastName,
            string knownAs,
            int contractorId,
            DateTime? dateOfBirth,
            int? recruiterId,
            string passportNumber)
        {
            this.id = id;
            this.firstName = firstName;
            this.lastName = lastName;
            this.knownAs = knownAs;
            this.contractorId = contractorId;
            this.dateOfBirth = dateOfBirth;
            this.recruiterId = recruiterId;
            this.passportNumber = passportNumber;
        }

        /// <summary>
        /// This uses the four-argument Create overload, so no envelope id is supplied here.
        /// </summary>
        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<CreateExpressEmployeeCommand>.Create(this, orgCode, username, stationName);
        }

        /// <summary>
        /// The employeeId comes from the caller. The operation reuses this command's Id, so the
        /// command and the operation share one Guid.
        /// </summary>
        public ExpressEmployeeCreatedOperation Accept(int employeeId)
        {
            return new ExpressEmployeeCreatedOperation(
                id,
                employeeId,
                firstName,
                lastName,
                knownAs,
                contractorId,
                recruiterId);
        }

        public Guid Id => id;
        public string FirstName => firstName;
        public string LastName => lastName;
        public string KnownAs => knownAs;
        public int ContractorId => contractorId;
        public DateTime? DateOfBirth => dateOfBirth;
        public int? RecruiterId => recruiterId;
        public string PassportNumber => passportNumber;
    }
}
