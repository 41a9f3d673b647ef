using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Corrects the rule anchor of the initial pay month for an employee starting on the 1st-15th.
/// </summary>
/// <param name="Id">The command identifier.</param>
/// <param name="EmployeeId">The employee to repair.</param>
/// <param name="EmploymentStartDate">The employment start date. Must be on the 1st-15th.</param>
/// <param name="ContractorId">The contractor financial workspace executing the repair.</param>
[CommandPermission("people.payroll", false)]
public sealed record RepairInitialEmploymentPayAnchorCommand(
	Guid Id,
	int EmployeeId,
	DateTime EmploymentStartDate,
	int ContractorId) : IYummyCommand
{
	/// <summary>
	/// Drops the time of day from the start date and passes EventStream 10 explicitly, the stream
	/// the employee events use by default.
	/// </summary>
	public InitialEmploymentPayAnchorRepairedEvent Accept() =>
		new(Id, EmployeeId, EmploymentStartDate.Date, ContractorId, 10);

	public IEnvelope Envelop(string orgCode, string username, string stationName) =>
		Envelope<RepairInitialEmploymentPayAnchorCommand>.Create(this, orgCode, username, stationName, null);
}
