using System;
using Yummy.Types;

namespace Yummy.Sales
{
    /// <summary>
    /// The header of a sale as it is opened: customer, delivery customer, order and dates. The id is
    /// -1 until the server's id is fetched by the sale's guid and set.
    /// </summary>
    public class SalePrimeInfo(int saleId, Guid saleGuid, int saleTypeIndex, string creator, int customerId,
        int? deliveryCustomerId, string purchaseOrder, DateTime saleDate, string comment, DateTime deliveryDate)
    {
        public int SaleId { get; private set; } = saleId;
        public Guid SaleGuid { get; } = saleGuid;
        public int SaleTypeIndex { get; } = saleTypeIndex;
        public string Creator { get; } = creator;
        public int CustomerId { get; } = customerId;
        public int? DeliveryCustomerId { get; } = deliveryCustomerId;
        public string PurchaseOrder { get; } = purchaseOrder;
        public DateTime SaleDate { get; } = saleDate;
        public string Comment { get; } = comment;
        public DateTime DeliveryDate { get; } = deliveryDate;

        public void SetSaleId(int saleId) => SaleId = saleId;
    }

    /// <summary>
    /// A sale was opened with its header.
    /// </summary>
    public record SaleOpenedEvent(Guid Id, SalePrimeInfo Info, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<SaleOpenedEvent>.Create(this, orgCode, username, stationName, Info.SaleGuid);
    }

    /// <summary>
    /// A sale's header was changed.
    /// </summary>
    public record SaleInfoChangedEvent(Guid Id, SalePrimeInfo Info, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<SaleInfoChangedEvent>.Create(this, orgCode, username, stationName, Info.SaleGuid);
    }
}
