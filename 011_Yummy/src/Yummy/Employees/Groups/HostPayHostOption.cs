/*
 * Holds one host organisation option together with its count of employer relationships.
 */
namespace Yummy.Employees.Groups;

public sealed record HostPayHostOption(
    string OrganisationCode,
    string DisplayName,
    int EmployerRelationshipCount);
