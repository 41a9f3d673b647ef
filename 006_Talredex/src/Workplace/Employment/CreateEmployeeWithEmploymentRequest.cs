namespace Talredex.Workplace.Employment;

/// <summary>
/// One atomic new-person start, hired onto a site
/// (<see cref="ContractorId"/>). All fields are written as the new row — person,
/// detail, employment history, pay setup — and stamped with this one
/// <see cref="CreatedAt"/>. <paramref name="OperationId"/> is the caller-issued
/// idempotency key: a retry with the same values finds the prior result rather than
/// creating a duplicate.
/// </summary>
public sealed record CreateEmployeeWithEmploymentRequest(
    Guid OperationId,
    string FirstName,
    string LastName,
    string KnownAs,
    DateTime? DateOfBirth,
    string? Email,
    string? PassportNumber,
    int ContractorId,
    DateTime StartDate,
    EmploymentPaySetup InitialPaySetup,
    DateTimeOffset CreatedAt,
    string Creator,
    long? WorkerId = null,
    string? PhoneMobile = null,
    int? RecruiterId = null);
