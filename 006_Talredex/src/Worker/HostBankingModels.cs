/*
 * Positional records carrying possible employee matches and contractor options, each keyed by an
 * organisation code and explained by string arrays of reasons.
 */
namespace Talredex.Worker;

/// <summary>
/// Record equality compares the MatchReasons and ConflictReasons arrays by reference, so otherwise
/// identical candidates are unequal.
/// </summary>
public record HostEmployeeCandidate(
    string OrgCode,
    int EmployeeId,
    WorkerIdentityMatchKind MatchKind,
    decimal MatchScore,
    long? WorkerId,
    int LocalContractorId,
    int? EmployerId,
    bool IsActive,
    string? ContractorName,
    string DisplayName,
    string? FirstName,
    string? LastName,
    string? KnownAs,
    DateTime? DateOfBirth,
    string? Email,
    string? PassportNumber,
    string[] MatchReasons,
    string[] ConflictReasons);

/// <summary>
/// Archived and IsRecommended are independent flags.
/// </summary>
public record HostContractorOption(
    string OrgCode,
    int LocalContractorId,
    int? EmployerId,
    string ContractorName,
    string? BusinessName,
    string? ABN,
    bool Archived,
    bool IsRecommended,
    string[] Reasons);
