/*
 * An employment record is deleted through a command keyed by employee, start date and contractor.
 * Its Accept copies those values into a deleted event, and both records wrap themselves with
 * organisation, user and station.
 */
using System;
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

[CommandPermission("people.payroll",  Note = "Retire an employment record due to external events")]
[CommandPermission("people.modify", Note = "Delete an employment record from a worker's record")]
public record DeleteEmploymentRecordCommand(Guid Id, int EmployeeId, DateTime StartDate, int ContractorId) : IYummyCommand
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<DeleteEmploymentRecordCommand>.Create(this, orgCode, username, stationName);

	public EmploymentRecordDeletedEvent Accept() => new(Id, EmployeeId, StartDate, ContractorId);
}

/// <summary>
/// EventStream defaults to 10, and Accept never passes it, so every event built from the command
/// carries 10.
/// </summary>
public record EmploymentRecordDeletedEvent(Guid Id, int EmployeeId, DateTime StartDate, int ContractorId, int EventStream=10) : IYummyEvent
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<EmploymentRecordDeletedEvent>.Create(this, orgCode, username, stationName);
	
}
