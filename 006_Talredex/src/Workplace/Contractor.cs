namespace Talredex.Workplace;

/// <summary>
/// A contractor (the business an employee is employed under) of one organisation; EmployerId links
/// it to the employer that owns it across organisations.
/// </summary>
public record Contractor(
    int ContractorId,
    int? EmployerId,
    string ContractorName,
    string? BusinessName,
    string? ABN,
    string? BusinessStreet,
    string? BusinessCity,
    string? BusinessState,
    string? BusinessPostcode,
    string? BusinessPhone,
    string? BusinessEmail,
    bool Archived,
    DateTimeOffset CreatedAt,
    string? Creator);
