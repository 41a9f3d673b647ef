using System;
using System.Collections.Generic;
using Yummy.Types;

namespace Yummy.Sales
{
    /// <summary>
    /// A sale's pallets left the shed.
    /// </summary>
    public record SaleShippedEvent(Guid Id, Guid SaleGuid, DateTimeOffset DateShipped, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<SaleShippedEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    /// <summary>
    /// A pallet was allocated to a sale; GrowerSaleId is the sale's number.
    /// </summary>
    public record PalletAddedToSaleEvent(Guid Id, Guid PalletGuid, Guid SaleGuid, int? GrowerSaleId, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<PalletAddedToSaleEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    public record PalletRemovedFromSaleEvent(Guid Id, Guid PalletGuid, Guid SaleGuid, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<PalletRemovedFromSaleEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    /// <summary>
    /// A sale was deleted, named by its guid where known and else by its id.
    /// </summary>
    public record SaleDeletedEvent(Guid Id, Guid? SaleGuid, int? SaleId, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<SaleDeletedEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    /// <summary>
    /// The trays listed were given a price per tray.
    /// </summary>
    public record SaleTraysPricedEvent(Guid Id, Guid SaleGuid, IEnumerable<Guid> PalletTrayGuids, decimal? TrayPrice, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<SaleTraysPricedEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }
}
