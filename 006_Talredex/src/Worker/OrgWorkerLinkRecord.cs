using System.Text.Json.Serialization;

namespace Talredex.Worker;

/// <summary>
/// Cross-reference row between a global worker and a single organisation's PayWISE instance.
/// </summary>
/// <param name="LocalEmployeeId">Null when the employee has been proposed but not yet committed to PayWISE.</param>
public record OrgWorkerLinkRecord(
    long Id,
    long WorkerId,
    int EmployerId,
    string OrganisationCode,
    int? LocalEmployeeId);
