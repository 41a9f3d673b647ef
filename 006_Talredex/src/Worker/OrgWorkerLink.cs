/*
 * Links a worker to an employer and an organisation, carrying their display names; only the
 * organisation short code and name can change afterwards.
 */
using Talredex.Central;

namespace Talredex.Worker;

public record OrgWorkerLink(
    long Id,
    long WorkerId,
    int EmployerId,
    string OrganisationCode,
    string OrgShortCode,
    string OrgName,
    string WorkerName,
    string EmployerShortCode,
    string EmployerName,
    int? LocalEmployeeId
) {
    /// <summary>
    /// These private setters let SetOrg alone overwrite the values the constructor supplied.
    /// </summary>
    public string OrgShortCode { get; private set; } = OrgShortCode;
    public string OrgName { get; private set; } = OrgName;

    public void SetOrg(IOrganisation org) {
        OrgShortCode = org.ShortCode;
        OrgName = org.Name;
    }
}
