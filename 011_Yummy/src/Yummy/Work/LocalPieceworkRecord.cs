/*
 * Holds one employee's piecework record within a batch together with the rows it covers, which
 * start empty and are filled in later through SetRows.
 */
using Yummy.Work;

namespace Yummy.Work;

public class LocalPieceworkRecord
{
    public Guid BatchId { get; private set; }
    /// <summary>
    /// RecordId alone has a public setter.
    /// </summary>
    public int RecordId { get; set; }
    #region действие работника в этот день
    public int EmployeeId { get; private set; }
    #endregion действие работника в этот день

    public decimal Quantity { get; private set; }
    public float? LunchTime { get; private set; }
    public DateTime? StartTime { get; private set; }
    public DateTime? FinishTime { get; private set; }
    public IEnumerable<PieceworkRow> Rows { get; private set; }
    public LocalPieceworkRecord(Guid batchId, int recordId, int employeeId, decimal quantity, float? lunchTime, DateTime? startTime, DateTime? finishTime)
    {
        BatchId = batchId;
        RecordId = recordId;
        EmployeeId = employeeId;
        Quantity = quantity;
        LunchTime = lunchTime;
        StartTime = startTime;
        FinishTime = finishTime;
        Rows = [];
    }

    public void SetRows(IEnumerable<PieceworkRow> rows)
    {
        // Copies the sequence into a new list, so later changes to the caller's collection do not
        // reach Rows.
        Rows = new List<PieceworkRow>(rows);
    }
}
