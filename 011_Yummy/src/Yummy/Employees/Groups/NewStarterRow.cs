using System.Text.Json.Serialization;

namespace Yummy.Employees.Groups;

/// <summary>
/// Sealed row for today's new starters; the shared identity fields go to PeopleGroupRowBase and
/// only Created is added here, nullable because the source may lack a timestamp.
/// </summary>
public sealed record NewStarterRow(
	int EmployeeId,
	string FirstName,
	string LastName,
	string KnownAs,
	string ContractorName,
	string RecruiterName,
	long? WorkerId,
	DateTimeOffset? Created) : PeopleGroupRowBase(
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
	/// When the employee row was created (full instant preserved).
	/// Use <see cref="CreatedLocalDate"/> to decide whether they count as <b>today's</b> new starters
	/// in the local timezone.
	/// </summary>
	public DateTimeOffset? Created { get; init; } = Created;

	/// <summary>
	/// Local calendar date for <see cref="Created"/>; <see langword="null"/> when the
	/// source row had no create timestamp.
	/// </summary>
	[JsonIgnore]
	public DateOnly? CreatedLocalDate => Created is { } d ? DateOnly.FromDateTime(d.ToLocalTime().Date) : null;
}
