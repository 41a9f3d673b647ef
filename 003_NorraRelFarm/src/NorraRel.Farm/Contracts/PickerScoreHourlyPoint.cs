/*
 * Immutable record with value equality, holding one employee's score and picking figures for a
 * single recorded hour within a session.
 */
namespace NorraRel.Farm.Contracts;

public sealed record PickerScoreHourlyPoint(
	string SessionKey,
	DateOnly WorkDate,
	int EmployeeId,
	DateTime RecordedHour,
	decimal HourScore,
	decimal KgsPerHour,
	decimal? SessionAverageKgsPerHour,
	decimal HoursWorked,
	decimal Kgs);
