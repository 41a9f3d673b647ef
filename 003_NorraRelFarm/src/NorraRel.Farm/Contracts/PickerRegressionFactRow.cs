/*
 * Immutable record carrying one picker's output for a date, block and hour, with optional location
 * and weather fields that default to null.
 */
namespace NorraRel.Farm.Contracts;

/// <summary>
/// KgsPerHour is stored as given and is not computed from Kgs and HoursWorked.
/// </summary>
public sealed record PickerRegressionFactRow(
    string SessionKey,
    DateOnly WorkDate,
    int EmployeeId,
    string EmployeeName,
    int BlockId,
    DateTime RecordedHour,
    decimal Kgs,
    decimal HoursWorked,
    decimal KgsPerHour,
    int TeamSize,
    string? DivisionCode = null,
    int? LocationId = null,
    int? ActivityId = null,
    decimal? Latitude = null,
    decimal? Longitude = null,
    decimal? Temperature2m = null,
    decimal? RelativeHumidity2m = null,
    decimal? Precipitation = null,
    decimal? Precipitation48hMm = null,
    string? WeatherDiagnostic = null);
