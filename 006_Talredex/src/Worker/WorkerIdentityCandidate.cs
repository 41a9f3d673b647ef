namespace Talredex.Worker;

/// <summary>
/// A candidate worker identity match.
/// </summary>
public record WorkerIdentityCandidate(
	long WorkerId,
	WorkerIdentityMatchKind MatchKind,
	decimal MatchScore,
	string DisplayName,
	DateTime? DateOfBirth,
	string? Email,
	string? PassportNumber,
	string? TaxFileNumber,
	int? EmployerId,
	string? EmployerName,
	string[] MatchReasons,
	string[] ConflictReasons);
