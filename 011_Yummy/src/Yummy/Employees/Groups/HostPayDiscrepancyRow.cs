/*
 * Holds one host pay discrepancy for an employee on a work date, comparing host and home values.
 * It can also carry the home employee id and a list of differences for each condition.
 */
using System.Text.Json.Serialization;

namespace Yummy.Employees.Groups;

public sealed record HostPayDiscrepancyRow(
    string OrganisationCode,
    int EmployeeId,
    long? WorkerId,
    string EmployeeName,
    int EmployerId,
    string EmployerName,
    DateTime WorkDate,
    string IssueSummary,
    string HostValue,
    string HomeValue,
    int IssueCount,
    bool CanCopyHomePaySetup,
    int? HomeEmployeeId = null,
    IReadOnlyList<HostPayConditionDifference>? Differences = null) : IOrganisationScopedPeopleGroupMember
{
    /// <summary>
    /// JsonIgnore keeps this copy of EmployeeName out of serialized output.
    /// </summary>
    [JsonIgnore]
    public string DisplayName => EmployeeName;
}
