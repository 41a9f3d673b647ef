namespace Yummy.Employees.Groups;

/// <summary>One selectable organisation in the employment-alignment scope list.</summary>
public sealed record EmploymentAlignmentScopeOption(
	string OrganisationCode,
	string DisplayName,
	bool IsCurrentFarm,
	int EmployerRelationshipCount);

/// <summary>Worker count computed for one employment-alignment scope.</summary>
public sealed record EmploymentAlignmentScopeCount(
	string OrganisationCode,
	int WorkerCount,
	DateTimeOffset ComputedAt,
	string? StatusMessage = null);
