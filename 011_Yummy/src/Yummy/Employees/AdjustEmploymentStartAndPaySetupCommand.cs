using Talredex.Security;
using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// Adjusts an employee's effective pay-setup authority.
/// </summary>
/// <param name="Id">The command identifier.</param>
/// <param name="EmployeeId">The employee to adjust.</param>
/// <param name="OldStartDate">The expected current authority effective date.</param>
/// <param name="NewStartDate">The corrected authority effective date. This is retroactive when earlier than <paramref name="OldStartDate"/>.</param>
/// <param name="ContractorId">The contractor financial workspace executing the repair.</param>
/// <param name="TaxType">The corrected tax treatment.</param>
/// <param name="EmploymentBasis">The corrected payroll classification.</param>
/// <param name="ClassificationLevel">The corrected payroll classification.</param>
/// <param name="HourlyRateBase">The corrected hourly base rate.</param>
[CommandPermission("people.modify", false)]
[CommandPermission("people.payroll", false)]
public sealed record AdjustEmploymentStartAndPaySetupCommand(
	Guid Id,
	int EmployeeId,
	DateTime OldStartDate,
	DateTime NewStartDate,
	int ContractorId,
	string TaxType,
	string EmploymentBasis,
	string ClassificationLevel,
	decimal? HourlyRateBase)
	: IYummyCommand
{
	/// <summary>
	/// Creates the domain event that records the repair/correction.
	/// </summary>
	/// <returns>A start-date adjustment event.</returns>
	public EmploymentStartAndPaySetupAdjustedEvent Accept() =>
		new(
			Id,
			EmployeeId,
			OldStartDate.Date,
			NewStartDate.Date,
			ContractorId,
			TaxType,
			this.EmploymentBasis,
			this.ClassificationLevel,
			HourlyRateBase);

	/// <summary>
	/// Wraps the command with the organisation, user and workstation that sent it.
	/// </summary>
	public IEnvelope Envelop(string orgCode, string username, string stationName) =>
		Envelope<AdjustEmploymentStartAndPaySetupCommand>.Create(this, orgCode, username, stationName, null);
}

/// <summary>
/// Recorded form of the adjustment. Accept passes both dates through .Date, so they hold midnight
/// and keep their original Kind. The pay-setup fields are copied as given, including a null
/// HourlyRateBase. EventStream defaults to 10, matching the other employee events.
/// </summary>
public sealed record EmploymentStartAndPaySetupAdjustedEvent(
	Guid Id,
	int EmployeeId,
	DateTime OldStartDate,
	DateTime NewStartDate,
	int ContractorId,
	string TaxType,
	string EmploymentBasis,
	string ClassificationLevel,
	decimal? HourlyRateBase,
	int EventStream = 10)
	: IYummyEvent
{
	/// <summary>
	/// Same envelope shape as the command, typed to the event.
	/// </summary>
	public IEnvelope Envelop(string orgCode, string username, string stationName) =>
		Envelope<EmploymentStartAndPaySetupAdjustedEvent>.Create(this, orgCode, username, stationName, null);
}
