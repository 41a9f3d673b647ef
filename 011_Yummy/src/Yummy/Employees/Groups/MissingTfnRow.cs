/*
 * Row record that forwards seven identity values to PeopleGroupRowBase and adds a tax type label,
 * email and mobile phone number.
 */
using System.Text.Json.Serialization;

namespace Yummy.Employees.Groups;

public sealed record MissingTfnRow(
	int EmployeeId,
	string FirstName,
	string LastName,
	string KnownAs,
	string ContractorName,
	string RecruiterName,
	long? WorkerId,
	string TaxTypeLabel,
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
	/// This explicit declaration replaces the property the record would generate, and the
	/// initializer copies the positional argument.
	/// </summary>
	public string TaxTypeLabel { get; init; } = TaxTypeLabel;
	public string Email { get; init; } = Email;
	public string PhoneMobile { get; init; } = PhoneMobile;
}
