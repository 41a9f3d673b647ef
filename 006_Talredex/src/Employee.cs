namespace Talredex;

/// <summary>
/// An employee of one organisation, as the workplace query returns it.
/// </summary>
public record Employee
{
    public int? EmployeeId { get; init; }
    public string FirstName { get; init; } = string.Empty;
    public string LastName { get; init; } = string.Empty;
    public string KnownAs { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
    public DateTime? DateOfBirth { get; init; }
    public string? PassportNumber { get; init; }
    public string? TaxFileNumber { get; init; }
    public string DriversLicense { get; init; } = string.Empty;
}
