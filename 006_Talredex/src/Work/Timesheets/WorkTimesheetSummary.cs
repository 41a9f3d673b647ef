/*
 * Rolls timesheet records up into counts and hour totals, and defines a record for per-record
 * error details. FromRecords sets deleted records apart first, so every figure except
 * DeletedRecordCount reflects only records that are not deleted.
 */
using Talredex.Work.Activity;
using Talredex.Work.Time;

namespace Talredex.Work.Timesheets;

public record WorkTimesheetSummary
{
    public int RecordCount { get; init; }
    public int DeletedRecordCount { get; init; }
    public int ParticipantCount { get; init; }
    public int OpenRecordCount { get; init; }
    public int QuestionableRecordCount { get; init; }
    public int HourlyRecordCount { get; init; }
    public int PieceworkRecordCount { get; init; }
    public decimal HoursClocked { get; init; }
    public decimal HoursWorked { get; init; }
    public decimal LunchHours { get; init; }
}

/// <summary>
/// Message defaults to an empty string, while the organisation code and source record id stay null
/// unless set.
/// </summary>
public record WorkTimesheetError
{
    public string? OrganisationCode { get; init; }
    public string? SourceRecordId { get; init; }
    public string Message { get; init; } = "";
}

public static class WorkTimesheetSummaryAssembler
{
    /// <summary>
    /// Empty input gives zero for every count and total, since a decimal Sum over no items is zero.
    /// </summary>
    public static WorkTimesheetSummary FromRecords(IEnumerable<WorkTimesheetRecord> records)
    {
        // Materialised once so the input is enumerated a single time, even though both counts and
        // filters are taken from it.
        WorkTimesheetRecord[] recordArray = records.ToArray();
        // Deleted records are left out here and feed only DeletedRecordCount. For example, 5
        // records with 2 deleted give RecordCount 3 and DeletedRecordCount 2.
        WorkTimesheetRecord[] activeRecords = recordArray
            .Where(record => record.Processing.State != WorkTimesheetProcessingState.Deleted)
            .ToArray();

        // Participants are counted by distinct key, so one person with several records counts
        // once. A record that is both questionable and invalid counts once, because the two tests
        // are joined by or. A payment mode other than hourly or piecework falls in neither of
        // those counts.
        return new WorkTimesheetSummary
        {
            RecordCount = activeRecords.Length,
            DeletedRecordCount = recordArray.Length - activeRecords.Length,
            ParticipantCount = activeRecords.Select(record => record.Participant.Key).Distinct().Count(),
            OpenRecordCount = activeRecords.Count(record => record.Time.State == WorkTimeState.Open),
            QuestionableRecordCount = activeRecords.Count(record =>
                record.Time.Quality == WorkTimeQuality.Questionable ||
                record.Time.State == WorkTimeState.Invalid),
            HourlyRecordCount = activeRecords.Count(record => record.Time.PaymentMode == WorkPaymentMode.Hourly),
            PieceworkRecordCount = activeRecords.Count(record => record.Time.PaymentMode == WorkPaymentMode.Piecework),
            HoursClocked = activeRecords.Sum(record => record.Time.HoursClocked),
            HoursWorked = activeRecords.Sum(record => record.Time.HoursWorked),
            LunchHours = activeRecords.Sum(record => record.Time.LunchHours)
        };
    }
}
