namespace Talredex.Client.Work;

/// <summary>
/// Hosted-work queries of one organisation, served by HostedWorkWebQuery; callers reach its
/// members through IContractorSessionQuery.
/// </summary>
public interface IHostedWorkQuery
{
}
