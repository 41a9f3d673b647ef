/*
 * Immutable record of one employee's score and picking figures for one session; the session
 * average rate may be null.
 */
namespace NorraRel.Farm.Contracts;

public sealed record PickerScoreSessionPoint(
	string SessionKey,
	DateOnly WorkDate,
	int EmployeeId,
	string EmployeeName,
	decimal SessionScore,
	decimal KgsPerHour,
	decimal? SessionAverageKgsPerHour,
	decimal HoursWorked,
	decimal Kgs);
