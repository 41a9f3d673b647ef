/*
 * Keys group members by organisation code and employee id, and unscoped members get an empty code.
 */
namespace Yummy.Employees.Groups;

public readonly record struct PeopleGroupMemberKey(
    string OrganisationCode,
    int EmployeeId)
{
    public static PeopleGroupMemberKey For(IPeopleGroupMember member) =>
        new((member as IOrganisationScopedPeopleGroupMember)?.OrganisationCode ?? string.Empty, member.EmployeeId);
}
