/*
 * Reads employee summaries from the web API under the employee route, for use by change-tracking
 * sync. GetAllAsync returns plain summaries, while the other three methods return ResultMessage
 * values and use proto serialisation. Those three catch any exception from the client and turn it
 * into a failed result carrying the exception message, so a sync caller gets a failure value
 * rather than an exception. GetAllAsync has no such guard.
 */
using Talredex;
using Yummy.Employees;
using Yummy.Serialisation;
using Yummy.Sync;
using Yummy.Types;

namespace Yummy.Client.Employees
{
  using System;
  using System.Collections.Generic;
  using System.Threading.Tasks;

  public class EmployeeSummaryWebQuery : IEmployeeSummaryClientWebQuery
  {
    private readonly YummyWebApiClient webapi;
    private readonly string path = "employee";
    public EmployeeSummaryWebQuery(YummyWebApiClient webapi)
    {
      this.webapi = webapi;
    }

    public async Task<IEnumerable<EmployeeSummary>> GetAllAsync()
    {
      return await this.webapi.GetAsync<IEnumerable<EmployeeSummary>>($"{this.path}/", 30);
    }

    /// <summary>
    /// The version is placed in the route; the server decides which change records that version
    /// covers.
    /// </summary>
    public async Task<ResultMessage<IEnumerable<ChangeTrackingRecord<EmployeeSummary>>>> PullChangesAsync(long version)
    {
      try
      {
        return await this.webapi.GetExpectResultMessageAsync<IEnumerable<ChangeTrackingRecord<EmployeeSummary>>>($"{path}/pullchanges/proto/{version}", SerializationMethod.Proto, 30);
      }
      catch (Exception ex)
      {
        return ResultMessage<IEnumerable<ChangeTrackingRecord<EmployeeSummary>>>.Fail(ex.Message);
      }
    }

    public async Task<ResultMessage<ChangeTrackingStatus>> GetChangeTrackingStatus()
    {
      try
      {
        return await this.webapi.GetExpectResultMessageAsync<ChangeTrackingStatus>($"{this.path}/trackingstatus", SerializationMethod.Proto, 30);
      }
      catch (Exception ex)
      {
        return ResultMessage<ChangeTrackingStatus>.Fail(ex.Message);
      }
    }

    /// <summary>
    /// Returns the same record shape as PullChangesAsync, but with no version in the route.
    /// </summary>
    public async Task<ResultMessage<IEnumerable<ChangeTrackingRecord<EmployeeSummary>>>> PullAllAsync()
    {
      try
      {
        return await this.webapi.GetExpectResultMessageAsync<IEnumerable<ChangeTrackingRecord<EmployeeSummary>>>($"{this.path}/pullall/proto", SerializationMethod.Proto, 30);
      }
      catch (Exception ex)
      {
        return ResultMessage<IEnumerable<ChangeTrackingRecord<EmployeeSummary>>>.Fail(ex.Message);
      }
    }
  }
}
