/*
 * Turns flat per-item piecework rows into one summary per session, and defines an event carrying a
 * session's approved unit rates. Each summary takes its header fields from the session's first row
 * and derives an effective hourly rate from quantity times rate over hours.
 */
using System.Linq;
using Talredex;

namespace Yummy.Payroll.Sessions;

public record BaseRatesSetEvent(
    System.Guid Id,
    string DivisionCode,
    int LocationId,
    int ActivityId,
    string SessionTitle,
    UnitPayRate[] ApprovedRates,
    string ApprovedBy,
    System.DateTimeOffset ApprovedAt,
    string Notes,
    int EventStream = 90
) : Yummy.Types.IYummyEvent
{
	/// <summary>
	/// Wraps this event in an envelope with the given org code, user name and station name.
	/// </summary>
	public Yummy.Types.IEnvelope Envelop(string orgCode, string username, string stationName)
		=> Yummy.Types.Envelope<BaseRatesSetEvent>.Create(this, orgCode, username, stationName);
}

public record SessionPieceworkRecord(
    System.DateTime WorkDate,
    string DivisionCode,
    string DivisionName,
    int LocationId,
    string LocationName,
    int ActivityId,
    string ActivityName,
    int SessionId,
    string SessionTitle,
    SessionPieceworkTask[] Tasks,
    decimal HoursWorked,
    decimal HourlyRate)
{
    /// <summary>
    /// Rows are grouped by SessionId, and groups are ordered by their first row's WorkDate. For
    /// example, 10 units at 1.5 with 5 total hours gives an hourly rate of 15 / 5 = 3.00. Zero
    /// total hours gives a rate of 0 rather than dividing by zero, and empty input gives an empty
    /// list.
    /// </summary>
    public static System.Collections.Generic.IEnumerable<SessionPieceworkRecord> From(System.Collections.Generic.IEnumerable<SessionPieceworkItemDto> dtos)
        => dtos
            .GroupBy(d => d.SessionId)
            .OrderBy(g => g.First().WorkDate)
            .Select(g => new SessionPieceworkRecord(
                g.First().WorkDate, g.First().DivisionCode, g.First().DivisionName,
                g.First().LocationId, g.First().LocationName,
                g.First().ActivityId, g.First().ActivityName,
                g.First().SessionId, g.First().SessionTitle,
                [.. g.Select(a => new SessionPieceworkTask(a.UnitName, a.Quantity.Normalize(), a.Rate, a.UnitMeasure)).OrderBy(a => a.UnitName)],
                g.Sum(a => a.HoursWorked),
                g.Sum(a => a.HoursWorked) is var totalHours and not 0
                    ? System.Math.Round(g.Sum(a => a.Quantity * a.Rate) / totalHours, 2)
                    : 0))
            .ToList();
}

/// <summary>
/// Within each record, tasks are sorted by UnitName, and Quantity has already been passed through
/// Normalize.
/// </summary>
public record SessionPieceworkTask(
    string UnitName,
    decimal Quantity,
    decimal Rate,
    string UnitMeasure);
