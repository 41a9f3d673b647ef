using System.Text.Json.Serialization;

namespace Talredex.Worker;

/// <summary>
/// Represents a (employer, org) link.
/// The same employer may appear in multiple orgs.
/// </summary>
[method: JsonConstructor]
public record EmployerOrgLink(
    long Id,
    int EmployerId,
    string EmployerCode,
    string EmployerName,
    string OrgCode,
    string Requester,
    string Approver,
    DateTime? EffectiveDate,
    DateTime? CessationDate,
    HostEmployeeAuthority HostEmployeeAuthority = HostEmployeeAuthority.PayConditions)
{
  /// <summary>
  /// Compares calendar dates only and both bounds are inclusive. A missing date leaves that side
  /// open. Example: cessation on 30 June is still effective on 30 June, not 1 July.
  /// </summary>
  public bool IsEffectiveOn(DateTime asOfDate)
  {
    var date = asOfDate.Date;
    if (EffectiveDate.HasValue && EffectiveDate.Value.Date > date) return false;
    if (CessationDate.HasValue && CessationDate.Value.Date < date) return false;
    return true;
  }
}
