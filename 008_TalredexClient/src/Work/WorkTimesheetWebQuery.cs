/*
 * Fetches a timesheet snapshot by posting the request to work/timesheets/snapshot and returning
 * ApiClient's Result unchanged; a null client is rejected at construction.
 */
using System.Net.Http.Json;
using Talredex.Work.Timesheets;

namespace Talredex.Client.Work;

public class WorkTimesheetWebQuery : IWorkTimesheetQuery
{
  readonly ApiClient apiClient;

  public WorkTimesheetWebQuery(ApiClient apiClient)
  {
    this.apiClient = apiClient ?? throw new ArgumentNullException(nameof(apiClient));
  }

  public Task<Result<WorkTimesheetSnapshot>> GetTimesheetsAsync(
    WorkTimesheetRequest request
  ) => apiClient.PostAsync<WorkTimesheetRequest, WorkTimesheetSnapshot>(
    "work/timesheets/snapshot",
    request);
}
