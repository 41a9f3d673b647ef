/*
 * Specializes BasicSyncSlave for ContractGrower records keyed by Int32. It has no members beyond a
 * constructor that passes each argument, in order, to the base class.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.List;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync;

public class ContractGrowerSyncSlave : BasicSyncSlave<ContractGrower,Int32>
{
    public ContractGrowerSyncSlave(IBasicDatastore<ContractGrower> store, IMemoryStore<ContractGrower,Int32> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<ContractGrower> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod,String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod,title)
    {
    }
}
