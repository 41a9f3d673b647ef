namespace Talredex.Workplace;

/// <summary>
/// Creates a local (farm) employee from the Fast ID screen with its first employment and pay
/// setup; CreateAnyway goes ahead despite a possible duplicate.
/// </summary>
public record CreateFastIdLocalEmployeeCommand(
    Guid MessageGuid,
    string FirstName,
    string LastName,
    string KnownAs,
    int ContractorId,
    DateTime? DateOfBirth,
    string? Email,
    string? PassportNumber,
    DateTime StartDate,
    string EmploymentBasis,
    string ClassificationLevel,
    string TaxType,
    bool CreateAnyway) : IWorkerCommand;
