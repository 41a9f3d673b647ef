namespace Talredex.Workplace;

/// <summary>
/// An existing employee found to match the name, email, date of birth or passport searched for.
/// </summary>
public record EmployeeMatch(
    int EmployeeId,
    string Name,
    string? Email,
    DateTime? DateOfBirth,
    string? PassportNumber);
