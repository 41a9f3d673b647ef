/*
 * The widest row record here. Beyond the seven identity values given to PeopleGroupRowBase, it
 * holds the fund name, member number, email, mobile phone and fund status.
 */
using System.Text.Json.Serialization;

namespace Yummy.Employees.Groups;

public sealed record MissingSuperFundRow(
	int EmployeeId,
	string FirstName,
	string LastName,
	string KnownAs,
	string ContractorName,
	string RecruiterName,
	long? WorkerId,
	string SuperFundName,
	string SuperFundMemberNumber,
	string Email,
	string PhoneMobile,
	string FundStatus) : PeopleGroupRowBase(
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
	/// Each value comes from the constructor parameter with the same name, so the order of
	/// positional arguments decides which value lands in which property.
	/// </summary>
	public string SuperFundName { get; init; } = SuperFundName;
	public string SuperFundMemberNumber { get; init; } = SuperFundMemberNumber;
	public string Email { get; init; } = Email;
	public string PhoneMobile { get; init; } = PhoneMobile;
	public string FundStatus { get; init; } = FundStatus;
}
