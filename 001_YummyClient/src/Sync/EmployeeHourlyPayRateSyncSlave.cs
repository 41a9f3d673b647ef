/*
 * Specializes BasicSyncSlave for EmployeeHourlyPayRate records keyed by Int32. The constructor
 * forwards the stores, web client, query, logger, offline limit, refresh period and title to the
 * base without change.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class EmployeeHourlyPayRateSyncSlave : BasicSyncSlave<EmployeeHourlyPayRate,Int32>
{
    public EmployeeHourlyPayRateSyncSlave(IBasicDatastore<EmployeeHourlyPayRate> store, IMemoryStore<EmployeeHourlyPayRate, Int32> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<EmployeeHourlyPayRate> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, title)
    {
    }
}
