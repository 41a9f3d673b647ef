/*
 * Answers work activity queries by posting each request object as JSON to a fixed API path and
 * returning the Result-wrapped snapshot or worker list that ApiClient deserialises. Failures,
 * including network errors, arrive as failed Results rather than exceptions, and a null ApiClient
 * is rejected at construction.
 */
using System;
using Talredex.Work;
using Talredex.Work.Activity;

namespace Talredex.Client.Work;

public class WorkActivityWebQuery : IWorkActivityQuery
{
    private readonly ApiClient apiClient;

    public WorkActivityWebQuery(ApiClient apiClient)
    {
        this.apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
    }

    public System.Threading.Tasks.Task<Talredex.Result<Talredex.Work.Activity.WorkActivitySnapshot>> GetActivityAsync(Talredex.Work.Activity.WorkActivityRequest request)
    {
        return apiClient.PostAsync<WorkActivityRequest, WorkActivitySnapshot>("work/activity/hosts/snapshot", request);
    }

    /// <summary>
    /// Differs from GetActivityAsync only in the path it posts to; the request and response types
    /// are the same, as they are for the host-farm snapshot below.
    /// </summary>
    public System.Threading.Tasks.Task<Talredex.Result<Talredex.Work.Activity.WorkActivitySnapshot>> GetCachedActivityAsync(Talredex.Work.Activity.WorkActivityRequest request)
    {
        return apiClient.PostAsync<WorkActivityRequest, WorkActivitySnapshot>("work/activity/hosts/cached-snapshot", request);
    }

    public System.Threading.Tasks.Task<Talredex.Result<Talredex.Work.Activity.WorkActivitySnapshot>> GetHostFarmActivityAsync(Talredex.Work.Activity.WorkActivityRequest request)
    {
        return apiClient.PostAsync<WorkActivityRequest, WorkActivitySnapshot>("work/activity/host-farms/snapshot", request);
    }

    public System.Threading.Tasks.Task<Talredex.Result<Talredex.Work.Activity.WorkSessionWorkersResult>> GetSessionWorkersAsync(Talredex.Work.Activity.WorkSessionWorkersRequest request)
    {
        return apiClient.PostAsync<WorkSessionWorkersRequest, WorkSessionWorkersResult>("work/activity/hosts/session-workers", request);
    }
}
