/*
 * Defines the activity query contract and its date-range request; the two default methods chain
 * down to GetHostFarmActivityAsync, so implementers need only supply the host-farm and
 * session-worker queries.
 */
namespace Talredex.Work.Activity;

public interface IWorkActivityQuery
{
    Task<Result<WorkActivitySnapshot>> GetHostFarmActivityAsync(
        WorkActivityRequest request);

    Task<Result<WorkSessionWorkersResult>> GetSessionWorkersAsync(
        WorkSessionWorkersRequest request);

    Task<Result<WorkActivitySnapshot>> GetActivityAsync(
        WorkActivityRequest request)
        => GetHostFarmActivityAsync(request);

    /// <summary>
    /// By default this does no caching and falls through GetActivityAsync to the host-farm query
    /// unless overridden.
    /// </summary>
    Task<Result<WorkActivitySnapshot>> GetCachedActivityAsync(
        WorkActivityRequest request)
        => GetActivityAsync(request);
}

public record WorkActivityRequest
{
    public DateOnly StartDate { get; init; }
    public DateOnly EndDate { get; init; }
    public string HomeOrgCode { get; init; }
    /// <summary>
    /// Defaults to empty rather than null, unlike HomeOrgCode, which has no default.
    /// </summary>
    public string[] OrganisationCodes { get; init; } = [];
}
