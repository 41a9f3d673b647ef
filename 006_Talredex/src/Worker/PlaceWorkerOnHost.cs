/*
 * Carries the host, contractor, employer and worker identifiers for one placement command.
 */
namespace Talredex.Worker;

public record PlaceWorkerOnHost(

    Guid MessageGuid,
    string HostOrgCode,
    int HostContractorId,
    int EmployerId,
    long WorkerId)

    : IWorkerCommand;
