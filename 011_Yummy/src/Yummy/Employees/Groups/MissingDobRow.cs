/*
 * Row record that passes the seven shared identity values to the PeopleGroupRowBase constructor
 * and keeps an email address and mobile phone number on itself.
 */
using System.Text.Json.Serialization;

namespace Yummy.Employees.Groups;

public sealed record MissingDobRow(
	int EmployeeId,
	string FirstName,
	string LastName,
	string KnownAs,
	string ContractorName,
	string RecruiterName,
	long? WorkerId,
	string Email,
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
	/// <summary>
	/// Declaring these explicitly stops the record from generating its own properties, and each
	/// initializer copies the constructor argument with the same name.
	/// </summary>
	public string Email { get; init; } = Email;
	public string PhoneMobile { get; init; } = PhoneMobile;
}
