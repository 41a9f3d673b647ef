using Yummy.Central;
using Yummy.Client.DataStore;
using Yummy.Client.Packing;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Sales;
using Yummy.Sync;
using System;
using System.IO;
using Yummy.App;
using Yummy.Client.EventStore;
using Yummy.Types;

namespace Yummy.Client.Sales
{
    /// <summary>
    /// Builds the pallet local query and sync slave so that they share one data store and one
    /// memory store.
    /// </summary>
    public class PalletDataFactory
    {
        string dbPath;

        YummyWebApiClient apiClient;
        ILoggerFacade logger;
        TimeSpan maxTimeOffline;
        TimeSpan refreshPeriod;
        TimeSpan keepWindow;
        TimeSpan keepInMemoryWindow;
        string thingTitle;
        string orgCode;

        PalletLocalQuery localQuery;
        IClientCentralPalletNumberStore centralNumberStore;

        CentralPalletWebQuery cpq;

        public PalletDataFactory(string dbPath, YummyWebApiClient apiClient, ILoggerFacade logger,
             TimeSpan maxTimeOffline, TimeSpan refreshPeriod, TimeSpan keepWindow, TimeSpan keepInMemoryWindow, string orgCode,
             string thingTitle = "Pallets")
        {
            this.dbPath = dbPath;
            this.apiClient = apiClient;
            this.logger = logger;
            this.maxTimeOffline = maxTimeOffline;
            this.refreshPeriod = refreshPeriod;
            this.keepWindow = keepWindow;
            this.keepInMemoryWindow = keepInMemoryWindow;
            this.thingTitle = thingTitle;
            this.orgCode = orgCode;
        }

        /// <summary>
        /// After Create is called this will be available to pass to the ClientPalleteRecordCreator
        /// </summary>
        public IClientCentralPalletNumberStore CentralNumberStore
        {
            // Stays null until Create has run.
            get { return centralNumberStore; }
        }

        public (PalletLocalQuery, ISyncSlave) Create(IMessageStream messageStream, FarmAppSettings farmApp, Func<IEventSyncer> eventSyncer)
        {

            // The same central pallet query feeds both the number store and the local query.
            cpq = new CentralPalletWebQuery(apiClient);
            centralNumberStore = new ClientCachedCentralPalletNumberStore(messageStream, cpq, farmApp, eventSyncer);

            FileInfo fi = new FileInfo(dbPath);
            // Saves go to a folder named by orgCode, beside the database file.
            var saveDbPath = System.IO.Path.Combine(fi.DirectoryName, orgCode);
            PalletDataStore palletDataStore = new PalletDataStore(dbPath, saveDbPath, logger, keepWindow);
            PalletMemoryStore palletMemoryStore = new PalletMemoryStore(keepInMemoryWindow);
            PalletWebQuery pwq = new PalletWebQuery(apiClient);

            localQuery = new PalletLocalQuery(palletDataStore, pwq, palletMemoryStore, cpq);
            // keepWindow is passed to both the data store and the sync slave, so the two work to
            // the same window.
            PalletSyncSlave syncslave = new PalletSyncSlave(palletDataStore, palletMemoryStore, apiClient, pwq, logger, maxTimeOffline, refreshPeriod, keepWindow,
                                            thingTitle);
            return (localQuery, syncslave);
        }

        /// <summary>
        /// This should be called in application after the Create function
        /// Which registers with null query types because a sync slave isn't needed fro these
        /// </summary>
        /// <param name="m"></param>
        public void RegisterEvents(IMessageStream m)
        {
            // the sale part of the local query uses and updates the number store because its not
            // certain that the packing operation will be subscribed before the local query uses the number store
            m.Subscribe<PalletPackedEvent>(centralNumberStore);
            // The number store is subscribed ahead of the local query for packed pallets.
            m.Subscribe<PalletPackedEvent>(localQuery);
            m.Subscribe<PalletFixedEvent>(localQuery);
            m.Subscribe<PalletDeletedEvent>(localQuery);
            m.Subscribe<PalletAddedToSaleEvent>(localQuery);
            m.Subscribe<PalletRemovedFromSaleEvent>(localQuery);
            m.Subscribe<SaleDeletedEvent>(localQuery);
            m.Subscribe<SaleShippedEvent>(localQuery);
            m.Subscribe<SaleTraysPricedEvent>(localQuery);
        }
    }
}
