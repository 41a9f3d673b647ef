/*
 * Queries contractor session summaries and hosted import candidates over a date range. The
 * employer-id array is optional and defaults to null.
 */
using Talredex.Work;

namespace Talredex.Workplace;

public interface IContractorSessionQuery
{
	Task<Result<IEnumerable<ContractorSessionSummary>>> GetSessionSummaries(
		DateTime startDate,
		DateTime endDate,
		int[]? employerIds = null);
	
	Task<Result<IEnumerable<HostedWorkSessionCandidate>>> GetImportCandidatesAsync(
		string homeOrgCode,
		DateTime startDate,
		DateTime endDate,
		int[]? employerIds = null);
}
