/*
 * Internal piece-rate record and job shapes, and a public timesheet record whose lunch time can be
 * set after creation.
 */
namespace Yummy.Work
{
  internal interface IPieceRateRecord
  {
    DateTimeOffset StartTime { get; }
    /// <summary>
    /// StartTime is a DateTimeOffset but FinishTime a DateTime, so comparing them needs a
    /// conversion.
    /// </summary>
    DateTime FinishTime { get; }
    int EmployeeId { get; }
    bool IsApproved { get; }
    (int ActivityId, string ActivityName, decimal Quantity) UnitQuantities { get; }
  }

  internal interface IPieceRateJob
  {
    DateTime WorkDate { get; }
    int ActivityId { get; }
    bool IsApproved { get; }
    (int unitsPerBin, string unitOfMeasure, decimal rate) UnitRates { get; }
  }


  public interface ITimesheetRecord
  {
    public DateTime WorkDate { get; }
    public double HoursClocked { get; }
    public float LunchTime { get; }

    public void SetLunch(float lunchTime);
  }
}
