/*
 * Base record for people-group rows that holds employee identity and worker fields and derives
 * display and employer names.
 */
using System.Text.Json.Serialization;

namespace Yummy.Employees.Groups;

public abstract record PeopleGroupRowBase(
    int EmployeeId,
    string FirstName,
    string LastName,
    string? KnownAs,
    string? ContractorName,
    string? RecruiterName,
    long? WorkerId) : IPeopleGroupMember
{
    /// <summary>
    /// Derived names are left out of JSON.
    /// </summary>
    [JsonIgnore]
    public string DisplayName => EmployeeSummary.GetDisplayName(FirstName, LastName, KnownAs);

    [JsonIgnore]
    public string? EmployerName => EmployeeSummary.GetEmployerName(ContractorName, RecruiterName);
}
