/*
 * A command that moves an employee's employment start date, keeping both old and new dates so it
 * can be wrapped for sending and turned into a matching event.
 */
using System;
using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

[CommandPermission("people.payroll", Note = "Adjust an employment record in response to external events")]
[CommandPermission("people.modify", Note = "Change employee's start of employment within a worker's record")]
public record ChangeEmploymentStartDateCommand(Guid Id, int EmployeeId, DateTime OldStartDate, DateTime NewStartDate, int ContractorId):IYummyCommand
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<ChangeEmploymentStartDateCommand>.Create(this, orgCode, username, stationName);

	/// <summary>
	/// Copies all five values into the event in the order they are declared.
	/// </summary>
	public EmploymentStartDateChangedEvent Accept() => new(Id, EmployeeId, OldStartDate, NewStartDate, ContractorId);
}
