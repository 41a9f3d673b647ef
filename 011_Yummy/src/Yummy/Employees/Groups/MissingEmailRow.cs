/*
 * Same shape as the other group rows, but the only value added beyond the base's seven is the
 * mobile phone number.
 */
using System.Text.Json.Serialization;

namespace Yummy.Employees.Groups;

public sealed record MissingEmailRow(
	int EmployeeId,
	string FirstName,
	string LastName,
	string KnownAs,
	string ContractorName,
	string RecruiterName,
	long? WorkerId,
	string PhoneMobile) : PeopleGroupRowBase(
		EmployeeId,
		FirstName,
		LastName,
		KnownAs,
		ContractorName,
		RecruiterName,
		WorkerId
		)
{
	public string PhoneMobile { get; init; } = PhoneMobile;
}
