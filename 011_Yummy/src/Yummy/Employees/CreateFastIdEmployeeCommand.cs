/*
 * An immutable Fast ID employee creation command, together with a plain result holder for a
 * creation attempt. The command stores the same identity data as the express command, plus email,
 * start date and three start-shape strings. Envelop wraps the command with organisation code, user
 * and station. Accept builds the same ExpressEmployeeCreatedOperation that the express command
 * builds, so Email, StartDate and the start-shape values are not carried into it.
 * FastIdEmployeeCreateOutcome only groups the returned employee number, readiness code, message
 * and two print flags.
 */
using System;
using Yummy.Types;

namespace Yummy.Employees
{
    /// <summary>
    /// Immediate Fast ID employee creation command.
    /// Missing start-shape values fall back to "C", "Level 1" and "res".
    /// </summary>
    public class CreateFastIdEmployeeCommand : IYummyCommand
    {
        public CreateFastIdEmployeeCommand(
            Guid id,
            string firstName,
            string lastName,
            string knownAs,
            int contractorId,
            DateTime? dateOfBirth,
            string email,
            int? recruiterId,
            string passportNumber,
            DateTime startDate,
            string employmentBasis,
            string classificationLevel,
            string taxType
        )
        {
            Id = id;
            FirstName = firstName;
            LastName = lastName;
            KnownAs = knownAs;
            ContractorId = contractorId;
            DateOfBirth = dateOfBirth;
            Email = email;
            RecruiterId = recruiterId;
            PassportNumber = passportNumber;
            StartDate = startDate;
            // Null, empty or whitespace-only input takes the default value: null or "  " becomes
            // "C", and likewise "Level 1" and "res" on the next two lines. Any other text is kept
            // exactly as given, surrounding spaces included, because nothing is trimmed.
            EmploymentBasis = string.IsNullOrWhiteSpace(employmentBasis) ? "C" : employmentBasis;
            ClassificationLevel = string.IsNullOrWhiteSpace(classificationLevel) ? "Level 1" : classificationLevel;
            TaxType = string.IsNullOrWhiteSpace(taxType) ? "res" : taxType;
        }

        public IEnvelope Envelop(string orgCode, string username, string stationName)
        {
            return Envelope<CreateFastIdEmployeeCommand>.Create(this, orgCode, username, stationName);
        }

        /// <summary>
        /// Produces the downstream operation for the created employee.
        /// </summary>
        public ExpressEmployeeCreatedOperation Accept(int employeeId)
        {
            // The command's Id is reused, and the employeeId comes from the caller. Only identity
            // fields reach the operation.
            return new ExpressEmployeeCreatedOperation(
                Id,
                employeeId,
                FirstName,
                LastName,
                KnownAs,
                ContractorId,
                RecruiterId
            );
        }

        // --- Identity fields ---
        public Guid Id { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string KnownAs { get; }
        public int ContractorId { get; }
        public DateTime? DateOfBirth { get; }
        public string Email { get; }
        public int? RecruiterId { get; }
        public string PassportNumber { get; }

        // --- Start-shape fields ---
        public DateTime StartDate { get; }
        /// <summary>
        /// Because of the constructor defaults, these three properties are never null, empty or
        /// whitespace-only.
        /// </summary>
        public string EmploymentBasis { get; }
        public string ClassificationLevel { get; }
        public string TaxType { get; }
    }

    /// <summary>
    /// The outcome of a Fast ID creation attempt.
    /// </summary>
    public class FastIdEmployeeCreateOutcome
    {
        /// <summary>
        /// The values are stored as given. Readiness, SafeToPrint and TemporaryPrintAllowed are not
        /// checked against each other.
        /// </summary>
        public FastIdEmployeeCreateOutcome(
            int employeeId,
            FastIdReadinessCode readiness,
            string message,
            bool safeToPrint,
            bool temporaryPrintAllowed
        )
        {
            EmployeeId = employeeId;
            Readiness = readiness;
            Message = message;
            SafeToPrint = safeToPrint;
            TemporaryPrintAllowed = temporaryPrintAllowed;
        }

        public int EmployeeId { get; }
        public FastIdReadinessCode Readiness { get; }
        public string Message { get; }
        public bool SafeToPrint { get; }
        public bool TemporaryPrintAllowed { get; }
    }
}
