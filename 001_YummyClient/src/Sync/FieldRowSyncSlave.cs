/*
 * Specializes BasicSyncSlave for FieldRow records keyed by a (fieldId, rowNumber) pair, so a row
 * is identified only by both numbers together. All arguments go unchanged to the base constructor.
 */
using Microsoft.Extensions.Logging;
using System;
using Yummy.Agronomy;
using Yummy.Client.DataStore;
using Yummy.Logging;
using Yummy.Sync;

namespace Yummy.Client.Sync
{
    public class FieldRowSyncSlave : BasicSyncSlave<FieldRow,(Int32 fieldId, Int32 rowNumber)>
    {
        public FieldRowSyncSlave(IBasicDatastore<FieldRow> store, IMemoryStore<FieldRow,(Int32 fieldId,Int32 rowNumber)> memstore, YummyWebApiClient webApiClient, IBasicSyncQuery<FieldRow> query, ILoggerFacade logger  ,TimeSpan maxTimeOffline, TimeSpan refreshPeriod,String title) : base(store, memstore, webApiClient, query, logger, maxTimeOffline, refreshPeriod,title)
        {
        }
    }
}
