namespace Talredex.Central;

/// <summary>
/// A contractor (the business an employee is employed under) of one organisation; EmployerId links
/// it to the employer that owns it across organisations.
/// </summary>
public record Contractor(
    int ContractorId,
    string ContractorName,
    int? EmployerId,
    string? BusinessName,
    string? ABN,
    bool Archived,
    DateTimeOffset? CreatedAt);
