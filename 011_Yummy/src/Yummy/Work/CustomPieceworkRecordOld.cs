/*
 * Holds one piecework entry for an employee within a batch, with quantity, description, optional
 * payslip and timesheet links, audit fields for the last modification, and optional start, finish
 * and lunch values.
 */
using System;

namespace Yummy.Work;

public class CustomPieceworkRecordOld
{
    public int Id { get; private set; }
    public Guid BatchId { get; private set; }
    /// <summary>
    /// Null until the entry is tied to a timesheet record, either at construction or through
    /// SetTimesheetRecordId.
    /// </summary>
    public int? TimesheetRecordId { get; private set; }

    #region работника прилинковали в этот день, в точке учета и на этот номер строчки(Валик или трансплант)

    public int EmployeeId { get; private set; }

    #endregion работника прилинковали в этот день, в точке учета и на этот номер строчки(Валик или трансплант)
    public string Description { get; private set; }
    public decimal Quantity { get; private set; }
    public int? PayslipId { get; private set; }
    /// <summary>
    /// These four audit fields and the three timing fields below default to null in the
    /// constructor, so callers can omit them.
    /// </summary>
    public string? Modifier { get; private set; }
    public DateTimeOffset? ModifiedAt { get; private set; }
    public string? ModifyStation { get; private set; }
    public string? ModifyAction { get; private set; }
    public DateTime? StartTime { get; private set; }
    public DateTime? FinishTime { get; private set; }
    public float? LunchTime { get; private set; }

    public CustomPieceworkRecordOld(int id, Guid batchId, int? timesheetRecordId, int employeeId,
        string description, decimal quantity, int? payslipId,
        string? modifier = null, DateTimeOffset? modifiedAt = null, string? modifyStation = null, string? modifyAction = null,
        DateTime? startTime = null, DateTime? finishTime = null, float? lunchTime = null)
    {
        Id = id;
        BatchId = batchId;
        TimesheetRecordId = timesheetRecordId;
        EmployeeId = employeeId;
        Description = description;
        Quantity = quantity;
        PayslipId = payslipId;
        Modifier = modifier;
        ModifiedAt = modifiedAt;
        ModifyStation = modifyStation;
        ModifyAction = modifyAction;
        StartTime = startTime;
        FinishTime = finishTime;
        LunchTime = lunchTime;
    }

    /// <summary>
    /// Replaces the timesheet link with a non-null id; no method here clears it back to null.
    /// </summary>
    public void SetTimesheetRecordId(int tsrId)
    {
        TimesheetRecordId = tsrId;
    }
}
