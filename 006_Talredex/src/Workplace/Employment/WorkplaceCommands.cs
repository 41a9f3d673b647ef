/*
 * Defines the queued command and item records for terminating employees and changing pay
 * conditions, plus a static factory that turns intake identity data into employment requests. The
 * home, fixed-pay express and fresh host placement paths all build their request through one
 * private builder, which copies identity fields, truncates the start date and normalizes the pay
 * setup. An existing host employee instead gets a subsequent-employment request. Two date helpers
 * support host placements: one steps back to the Monday of the first host week, the other picks
 * the later of the home start and the placement action date.
 */
using Talredex.Security;

namespace Talredex.Workplace.Employment
{
      /// <summary>
      /// Pairs the employee id with the expected contractor, employer and employment start values,
      /// the same guard fields as ChangeEmployeePayConditionsItem; ExpectedEmployerId may be null.
      /// </summary>
      public sealed record TerminateEmployeeItem(
        Guid MutationId,
        int  EmployeeId,
        string DisplayName,
        int ExpectedContractorId,
        int? ExpectedEmployerId,
        DateTime ExpectedEmploymentStartDate,
        DateTime TerminationDate
    );

    // People.Payroll
    // - ChangeEmployeePayConditions(...)
    [CommandPermission("people.payroll")]
    public sealed record ChangeEmployeesPayConditionsCommand(
        Guid MessageGuid,
          DateTime EffectiveDate,
        EmploymentPaySetup PaySetup,
         ChangeEmployeePayConditionsItem[] Employees ) : IQueuedCommand;

    /// <summary>
    /// Both override fields are optional, so a row that sets neither carries only its MutationId,
    /// display name and identity guard.
    /// </summary>
    public sealed record ChangeEmployeePayConditionsItem(
        Guid MutationId,

    // Identity and occurrence guard: the row proves all four values, not merely the employee id.
        int EmployeeId,
        string DisplayName,
        int ExpectedContractorId,
        int? ExpectedEmployerId,
        DateTime ExpectedEmploymentStartDate,

        // Defaults to the command EffectiveDate.
        DateTime? EffectiveDate = null,
        EmploymentPaySetup? PaySetup = null );
     
    /// <summary>
    /// CreateEmployee copies these values one by one into the creation request; DateOfBirth is
    /// nullable and PhoneMobile may be omitted.
    /// </summary>
    public sealed record EmploymentIntakeIdentity(
        string FirstName,
        string LastName,
        string KnownAs,
        DateTime? DateOfBirth,
        string Email,
        string PassportNumber,
        string? PhoneMobile = null
    );

    public static class EmploymentIntakeIntentFactory
    {
        // Home-only placement: the home personnel contractor owns the current occurrence.
        public static CreateEmployeeWithEmploymentRequest StartHomeEmployment(
            Guid operationId,
            EmploymentIntakeIdentity identity,
            int contractorId,
            DateTime startDate,
            EmploymentPaySetup paySetup,
            DateTimeOffset createdAt,
            string creator,
            int? recruiterId = null)
            => CreateEmployee(operationId, identity, contractorId, startDate, paySetup,
                createdAt, creator, null, recruiterId);

        // Explicit RES.RD "Set default pay" workflow. No External System Id is part
        // of the identity contract; passport is the only Workplace identity key.
        public static CreateEmployeeWithEmploymentRequest StartLegacyIdExpressEmployment(
            Guid operationId,
            EmploymentIntakeIdentity identity,
            int contractorId,
            DateTimeOffset eventTime,
            string creator,
            int? recruiterId = null)
            => StartHomeEmployment(operationId, identity, contractorId, eventTime.Date,
                new EmploymentPaySetup("res", "C", "Level 1"), eventTime, creator, recruiterId);

        /// <summary>
        /// The host contractor and first host work week become the new employment's contractor and
        /// start date, with the home pay setup reused; workerId is passed and recruiterId is always
        /// null, unlike the home path.
        /// </summary>
        public static CreateEmployeeWithEmploymentRequest StartFreshHostEmployment(
            Guid operationId,
            EmploymentIntakeIdentity identity,
            long workerId,
            int hostContractorId,
            DateTime firstHostWorkWeek,
            EmploymentPaySetup homePaySetup,
            DateTimeOffset createdAt,
            string creator)
            => CreateEmployee(operationId, identity, hostContractorId, firstHostWorkWeek,
                homePaySetup, createdAt, creator, workerId, null);

        /// <summary>
        /// Updates an existing host employee rather than creating one, passing expectedEmployerId
        /// through; as in CreateEmployee, the week is cut to its date and the pay setup normalized.
        /// </summary>
        public static BeginSubsequentEmploymentRequest StartExistingHostEmployment(
            int hostEmployeeId,
            long workerId,
            int hostContractorId,
            int expectedEmployerId,
            DateTime firstHostWorkWeek,
            EmploymentPaySetup homePaySetup,
            DateTimeOffset modifiedAt,
            string modifier)
            => new(hostEmployeeId, workerId, hostContractorId,
                expectedEmployerId, firstHostWorkWeek.Date, homePaySetup.Normalize(),
                modifiedAt, modifier);

        // A non-Monday host occurrence spans calendar months. Callers must use
        // this value for any placement record/report that belongs to that whole
        // first-week span, never for a later same-employer correction occurrence.
        public static DateTime BeginningOfHostWorkWeek(DateTimeOffset firstHostAction)
            => BeginningOfHostWorkWeek(firstHostAction.Date);

        /// <summary>
        /// Returns the Monday on or before the given date: a Wednesday steps back two days, a
        /// Sunday six, and a Monday returns itself.
        /// </summary>
        public static DateTime BeginningOfHostWorkWeek(DateTime firstHostDate)
        {
            // Time of day is dropped first, so the result is always midnight.
            var weekBeginning = firstHostDate.Date;
            // Runs at most six times, since some day within the previous six is a Monday.
            while (weekBeginning.DayOfWeek != DayOfWeek.Monday)
                weekBeginning = weekBeginning.AddDays(-1);
            return weekBeginning;
        }

        /// <summary>
        /// Returns the later of the two dates, both without time: a home start three days after the
        /// placement action wins, while equal dates give the same value either way.
        /// </summary>
        public static DateTime HomePaySourceDate(
            DateTimeOffset hostPlacementAction,
            DateTime homeEmploymentStart)
            => homeEmploymentStart.Date > hostPlacementAction.Date
                ? homeEmploymentStart.Date
                : hostPlacementAction.Date;

        /// <summary>
        /// Argument order maps identity fields positionally onto the request; workerId is set only
        /// by the fresh host path, and recruiterId only through the home and express paths.
        /// </summary>
        private static CreateEmployeeWithEmploymentRequest CreateEmployee(
            Guid operationId,
            EmploymentIntakeIdentity identity,
            int contractorId,
            DateTime startDate,
            EmploymentPaySetup paySetup,
            DateTimeOffset createdAt,
            string creator,
            long? workerId,
            int? recruiterId)
            => new(
                operationId,
                identity.FirstName,
                identity.LastName,
                identity.KnownAs,
                identity.DateOfBirth,
                identity.Email,
                identity.PassportNumber,
                contractorId,
                startDate.Date,
                paySetup.Normalize(),
                createdAt,
                creator,
                workerId,
                identity.PhoneMobile,
                recruiterId);
    }
}
