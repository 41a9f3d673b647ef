/*
 * Defines employment commands and events: each command requires the people.modify permission and
 * becomes an event through Accept, while the events carry the employee, contractor, dates and pay
 * details. Every type wraps itself with the caller's org code, username and station name through
 * Envelope.Create, and both events shown default EventStream to 10.
 */
using Talredex.Security;
using Yummy;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Combines a new termination date with pay setup; HourlyRateBase is nullable, so the event can
/// carry no base rate.
/// </summary>
public sealed record EmploymentExtendedAndPaySetupSetEvent(
	Guid Id,
	int EmployeeId,
	DateTime EmploymentStartDate,
	DateTime NewTerminationDate,
	DateTime PayEffectiveDate,
	int ContractorId,
	string TaxType,
	string EmploymentBasis,
	string ClassificationLevel,
	decimal? HourlyRateBase,
	int EventStream = 10)
	: IYummyEvent
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<EmploymentExtendedAndPaySetupSetEvent>.Create(this, orgCode, username, stationName);
}

[CommandPermission("people.modify")]
public record TerminateEmploymentCommand(
	Guid Id,
	int EmployeeId,
	DateTime StartDate,
	int ContractorId,
	DateTime TerminationDate)
	: IYummyCommand
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<TerminateEmploymentCommand>.Create(this, orgCode, username, stationName);

	/// <summary>
	/// Copies each command field one-to-one into the event, without checking the dates.
	/// </summary>
	public EmploymentTerminatedEvent Accept() => new(Id, EmployeeId, StartDate, ContractorId, TerminationDate);
}

public record EmploymentTerminatedEvent(
	Guid Id,
	int EmployeeId,
	DateTime StartDate,
	int ContractorId,
	DateTime TerminationDate,
	int EventStream = 10)
	: IYummyEvent
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<EmploymentTerminatedEvent>.Create(this, orgCode, username, stationName);
}

[CommandPermission("people.modify")]
public record FixContractorCommand(
	Guid Id,
	int EmployeeId,
	DateTime StartDate,
	int OldContractorId,
	int NewContractorId)
	: IYummyCommand
{
	public IEnvelope Envelop(string orgCode, string username, string stationName) => Envelope<FixContractorCommand>.Create(this, orgCode, username, stationName);

	/// <summary>
	/// Passes both contractor ids, so the event records which contractor was replaced for that
	/// EmployeeId and StartDate.
	/// </summary>
	public ContractorFixedEvent Accept() => new(Id, EmployeeId, StartDate, OldContractorId, NewContractorId);
}
