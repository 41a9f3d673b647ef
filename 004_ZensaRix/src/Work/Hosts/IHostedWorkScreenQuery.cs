using Talredex;
using Talredex.Work;

namespace ZensaRix.Work.Hosts;

/// <summary>
/// Screen data for importing work done at host organisations (see HostedWorkScreenQuery).
/// </summary>
public interface IHostedWorkScreenQuery
{
    Task<Result<IEnumerable<HostedWorkEmployerOption>>> GetHomeEmployers();

    Task<Result<IEnumerable<HostedWorkHostOption>>> GetHosts(int employerId);

    Task<Result<IEnumerable<HostedWorkSessionCandidate>>> GetSessionCandidates(
        string hostCode,
        DateTime startDate,
        DateTime endDate,
        int[]? employerIds = null);
}
