/*
 * Defines immutable employee commands and the events they produce. Each command's Accept copies
 * its Id and fields into a matching event. Every command and event wraps itself through
 * Envelope<T>.Create, passing the organisation code, username and station name. All three events
 * default EventStream to 10.
 */
using Talredex.Security;
using System;
using Yummy.Types;

namespace Yummy.Employees
{
    #region Outbound Event

    /// <summary>
    /// Carries the same fields as EmploymentAssignmentCorrectedEvent, but no Accept method in this
    /// code produces it.
    /// </summary>
    public record ContractorFixedEvent( Guid Id, int EmployeeId, DateTime StartDate, int OldContractorId, int NewContractorId, int EventStream = 10 ) : IYummyEvent
    {
        public IEnvelope Envelop( string orgCode, string username, string stationName ) => 
            Envelope<ContractorFixedEvent>.Create( this, orgCode, username, stationName );
    }

    #endregion Outbound Event

    #region Commands & Outbound Events

    [CommandPermissionAttribute("people.modify", false)]
    [CommandPermissionAttribute("people.payroll", false)]
    public record AddEmploymentRecordCommand( Guid Id, int EmployeeId, DateTime StartDate, int ContractorId ) : IYummyCommand
    {
        public IEnvelope Envelop( string orgCode, string username, string stationName ) => 
            Envelope<AddEmploymentRecordCommand>.Create( this, orgCode, username, stationName );
        /// <summary>
        /// Passes StartDate through unchanged, so any time-of-day part survives into the event,
        /// unlike the correction command's Accept.
        /// </summary>
        public EmploymentRecordAddedEvent Accept() => new EmploymentRecordAddedEvent(Id, EmployeeId, StartDate, ContractorId);
    }
    public record EmploymentRecordAddedEvent( Guid Id, int EmployeeId, DateTime StartDate, int ContractorId, int EventStream = 10 ) : IYummyEvent
    {
        public IEnvelope Envelop( string orgCode, string username, string stationName ) => 
            Envelope<EmploymentRecordAddedEvent>.Create( this, orgCode, username, stationName );
    }

    /// <summary>
    /// Unlike AddEmploymentRecordCommand, only the people.modify permission attribute is applied
    /// here.
    /// </summary>
    [CommandPermissionAttribute("people.modify", false)]
    public sealed record CorrectEmploymentAssignmentCommand( Guid Id, int EmployeeId, DateTime StartDate, int OldContractorId, int NewContractorId ) : IYummyCommand
    {
        public IEnvelope Envelop( string orgCode, string username, string stationName ) =>
            Envelope<CorrectEmploymentAssignmentCommand>.Create( this, orgCode, username, stationName );
        /// <summary>
        /// StartDate.Date drops the time of day, so a start at 14:30 becomes midnight of that same
        /// day in the event.
        /// </summary>
        public EmploymentAssignmentCorrectedEvent Accept() => new(Id, EmployeeId, StartDate.Date, OldContractorId, NewContractorId);
    }
    public sealed record EmploymentAssignmentCorrectedEvent( Guid Id, int EmployeeId, DateTime StartDate, int OldContractorId, int NewContractorId, int EventStream = 10 ) : IYummyEvent
    {
        public IEnvelope Envelop( string orgCode, string username, string stationName ) =>
            Envelope<EmploymentAssignmentCorrectedEvent>.Create( this, orgCode, username, stationName );
    }
    #endregion Commands & Outbound Events
}
