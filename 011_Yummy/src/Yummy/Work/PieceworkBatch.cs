/*
 * Describes a batch of piecework and the per-worker records kept in it. CustomPieceworkRecord
 * passes every field but the rate on to CustomPieceworkRecordOld, and keeps that rate itself.
 * PieceworkBatch takes its header fields and its records in one constructor. Every property has a
 * private setter, so a batch and its records are fixed once built.
 */
namespace Yummy.Work;

/// <summary>
/// A piecework record as kept in a batch: the old record with the record's own rate, if any.
/// </summary>
public class CustomPieceworkRecord : CustomPieceworkRecordOld
{
    /// <summary>
    /// Every parameter from modifier onward is optional and defaults to null, so a caller that
    /// omits rate gets a record whose Rate is null.
    /// </summary>
    public CustomPieceworkRecord(int id, Guid batchId, int? timesheetRecordId, int employeeId,
        string description, decimal quantity, int? payslipId,
        string? modifier = null, DateTimeOffset? modifiedAt = null, string? modifyStation = null, string? modifyAction = null,
        DateTime? startTime = null, DateTime? finishTime = null, float? lunchTime = null, decimal? rate = null)
        : base(id, batchId, timesheetRecordId, employeeId, description, quantity, payslipId, modifier, modifiedAt,
            modifyStation, modifyAction, startTime, finishTime, lunchTime)
    {
        Rate = rate;
    }

    public decimal? Rate { get; private set; }
}

/// <summary>
/// A batch of piecework done under one activity at one rate, with one record per worker.
/// </summary>
public class PieceworkBatch
{
    /// <summary>
    /// A caller that omits locationId and isApproved gets a batch with no location (null) that is
    /// not approved (false).
    /// </summary>
    public PieceworkBatch(Guid batchId, string description, DateTime workDate, string unit, decimal rate, decimal lunchHours,
        int activityId, bool isPiecework, DateTimeOffset startedAt, DateTimeOffset finishedAt, string modifier,
        string stationName, DateTimeOffset modifiedAt, IEnumerable<CustomPieceworkRecord> records, int? locationId = null, bool isApproved = false)
    {
        BatchId = batchId;
        Description = description;
        WorkDate = workDate;
        Unit = unit;
        Rate = rate;
        LunchHours = lunchHours;
        ActivityId = activityId;
        IsPiecework = isPiecework;
        StartedAt = startedAt;
        FinishedAt = finishedAt;
        Modifier = modifier;
        StationName = stationName;
        ModifiedAt = modifiedAt;
        // ToArray snapshots the records, so later changes to the sequence passed in do not reach
        // the batch. A null sequence becomes an empty array, so callers can enumerate Records
        // without checking for null.
        Records = records?.ToArray() ?? [];
        LocationId = locationId;
        IsApproved = isApproved;
    }

    public Guid BatchId { get; private set; }
    public string Description { get; private set; }
    public DateTime WorkDate { get; private set; }
    public string Unit { get; private set; }
    public decimal Rate { get; private set; }
    public decimal LunchHours { get; private set; }
    public int ActivityId { get; private set; }
    public bool IsPiecework { get; private set; }
    public DateTimeOffset StartedAt { get; private set; }
    public DateTimeOffset FinishedAt { get; private set; }
    public string Modifier { get; private set; }
    public string StationName { get; private set; }
    public DateTimeOffset ModifiedAt { get; private set; }
    public IEnumerable<CustomPieceworkRecord> Records { get; private set; }
    public int? LocationId { get; private set; }
    public bool IsApproved { get; private set; }
}
