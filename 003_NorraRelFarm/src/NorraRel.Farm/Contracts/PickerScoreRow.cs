/*
 * Immutable record summarising one employee's overall score, its confidence bounds, session count
 * and aggregated hours, kilograms and rate.
 */
namespace NorraRel.Farm.Contracts;

public sealed record PickerScoreRow(
	int EmployeeId,
	string EmployeeName,
	decimal OverallScore,
	decimal ConfidenceLow,
	decimal ConfidenceHigh,
	int SessionCount,
	decimal TotalHours,
	decimal TotalKgs,
	decimal AverageKgsPerHour,
	decimal Reliability);
