using Yummy.Types;

namespace Yummy.Sales
{
    // The sale office's edits to one sale. Each is sent on the message stream and then applied to the
    // loaded sale through Sale.Apply(Envelop()), so Envelop's station names are optional here.

    /// <summary>
    /// A charge was added to a sale.
    /// </summary>
    public record SaleChargeAddedEvent(Guid Id, Guid SaleGuid, SaleCharge Charge, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode = "", string username = "", string stationName = "")
            => Envelope<SaleChargeAddedEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    /// <summary>
    /// A charge, named by its guid, was taken off a sale.
    /// </summary>
    public record SaleChargeDeletedEvent(Guid Id, Guid SaleGuid, Guid SaleChargeGuid, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode = "", string username = "", string stationName = "")
            => Envelope<SaleChargeDeletedEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    /// <summary>
    /// A payment was recorded against a sale.
    /// </summary>
    public record SalePaymentAddedEvent(Guid Id, Guid SaleGuid, SalePayment Payment, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode = "", string username = "", string stationName = "")
            => Envelope<SalePaymentAddedEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    /// <summary>
    /// A payment was taken off a sale.
    /// </summary>
    public record SalePaymentDeletedEvent(Guid Id, Guid SaleGuid, SalePayment Payment, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode = "", string username = "", string stationName = "")
            => Envelope<SalePaymentDeletedEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    /// <summary>
    /// A sale's comment was changed.
    /// </summary>
    public record SaleCommentChangedEvent(Guid Id, Guid SaleGuid, string? Comment, int EventStream = YummyEventStreams.Sales) : IYummyEvent
    {
        public IEnvelope Envelop(string orgCode = "", string username = "", string stationName = "")
            => Envelope<SaleCommentChangedEvent>.Create(this, orgCode, username, stationName, SaleGuid);
    }
}
