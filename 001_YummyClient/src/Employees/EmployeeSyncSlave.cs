/*
 * Sets up employee-summary sync by passing its stores, web client, change query, logger, offline
 * limit, refresh period and title to TrackableSyncSlave. It adds no behaviour of its own.
 */
using Yummy.Client.DataStore;
using Yummy.Client.Sync;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Employees
{
  public class EmployeeSyncSlave : TrackableSyncSlave<EmployeeSummary, int>
  {
    public EmployeeSyncSlave(IChangeTrackingMergeableDatastore<EmployeeSummary> store, IChangeTrackingMergeableMemoryStore<EmployeeSummary, int> memstore, YummyWebApiClient webApiClient, IChangeTrackingQuery<EmployeeSummary> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, string title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, title)
    {
    }
  }
}
