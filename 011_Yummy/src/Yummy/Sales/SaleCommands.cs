using System;
using Yummy.Types;

namespace Yummy.Sales
{
    /// <summary>
    /// Send a sale's invoice by email to the address given.
    /// </summary>
    public record EmailInvoiceCommand(Guid Id, Guid SaleGuid, string EmailTo) : IYummyCommand
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<EmailInvoiceCommand>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    /// <summary>
    /// Post (confirm) a sale, which sets its DatePosted.
    /// </summary>
    public record PostSaleCommand(Guid Id, Guid SaleGuid) : IYummyCommand
    {
        public IEnvelope Envelop(string orgCode, string username, string stationName)
            => Envelope<PostSaleCommand>.Create(this, orgCode, username, stationName, SaleGuid);
    }

    /// <summary>
    /// The trays of one punnet type sold on one day, and what they fetched.
    /// </summary>
    public record PunnetSaleDay(DateTime SaleDate, int PunnetTypeId, int TrayCount, decimal Sales);
}
