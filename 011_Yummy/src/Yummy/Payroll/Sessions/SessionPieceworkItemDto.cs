namespace Yummy.Payroll.Sessions;

/// <summary>
/// One unit's piecework in a session, as read for a payslip: SessionPieceworkRecord.From groups
/// these by session.
/// </summary>
public record SessionPieceworkItemDto(
    System.DateTime WorkDate,
    string DivisionCode,
    string DivisionName,
    int LocationId,
    string LocationName,
    int ActivityId,
    string ActivityName,
    int SessionId,
    string SessionTitle,
    string UnitName,
    decimal Quantity,
    decimal Rate,
    string UnitMeasure,
    decimal HoursWorked);

/// <summary>
/// The piecework items behind one payslip.
/// </summary>
public record PayslipPieceworkRecordsDto(int PayslipId, SessionPieceworkItemDto[] Items)
{
    public PayslipPieceworkRecords ToReal() => new(PayslipId, [.. SessionPieceworkRecord.From(Items ?? [])]);
}

/// <summary>
/// The piecework sessions behind one payslip.
/// </summary>
public record PayslipPieceworkRecords(int PayslipId, SessionPieceworkRecord[] Sessions);
