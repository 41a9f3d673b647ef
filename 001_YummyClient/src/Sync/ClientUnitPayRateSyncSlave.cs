/*
 * Specializes BasicSyncSlave for ClientUnitPayRate records whose key has five parts: rate id,
 * client group code, client id, contract and stock. Every argument is forwarded to the base
 * unchanged.
 */
using System;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Performance;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
    public class ClientUnitPayRateSyncSlave : BasicSyncSlave<ClientUnitPayRate,(Int32 rateId,String clientGrpCode,Int32 clientId,String contract,String stock)>
    {
        /// <summary>
        /// The memory store's unnamed ValueTuple&lt;int,string,int,string,string&gt; is the same
        /// type as the named key tuple, because tuple element names are not part of the type.
        /// </summary>
        public ClientUnitPayRateSyncSlave(IBasicDatastore<ClientUnitPayRate> store, IMemoryStore<ClientUnitPayRate, ValueTuple<int, string, int, string,string>> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<ClientUnitPayRate> query, ILoggerFacade logger, TimeSpan maxTimeOffline, TimeSpan refreshPeriod, string title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod, title)
        {
        }
    }
}
