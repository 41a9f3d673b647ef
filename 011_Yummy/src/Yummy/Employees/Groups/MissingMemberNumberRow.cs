/*
 * Row record that forwards seven identity values to PeopleGroupRowBase and adds a super fund name
 * and USI.
 */
using System.Text.Json.Serialization;

namespace Yummy.Employees.Groups;

public sealed record MissingMemberNumberRow(
	int EmployeeId,
	string FirstName,
	string LastName,
	string KnownAs,
	string ContractorName,
	string RecruiterName,
	long? WorkerId,
	string SuperFundName,
	string SuperFundUsi) : PeopleGroupRowBase(
		EmployeeId,
		FirstName,
		LastName,
		KnownAs,
		ContractorName,
		RecruiterName,
		WorkerId
		)
{
	/// <summary>
	/// These are init-only, so a with-expression can still replace them on a copy.
	/// </summary>
	public string SuperFundName { get; init; } = SuperFundName;
	public string SuperFundUsi { get; init; } = SuperFundUsi;
}
