namespace Talredex.Workplace;

/// <summary>
/// One employment of an employee under a contractor and its employer; an open record has no
/// termination date.
/// </summary>
public record EmploymentRecord(
    int EmployeeId,
    int ContractorId,
    int EmployerId,
    DateTime StartDate,
    DateTime? TerminationDate,
    int PayslipCount = 0);
