using Yummy.List;

namespace Yummy.Sales;

/// <summary>
/// A sale as its delivery (consignment) note and the sales list show it: the header, and the
/// trays as lines alike in tray type, variety, grade and size.
/// </summary>
public class SaleDisplayViewModel
{
    public string DisplayNumber { get; set; } = "";
    public DateTime SaleDate { get; set; }
    public DateTime DeliveryDate { get; set; }
    public string? CustomerName { get; set; }
    public string? DeliverTo { get; set; }
    public string? PurchaseOrder { get; set; }
    public string? ConsignmentReference { get; set; }
    public int PalletCount { get; set; }
    public int TrayCount { get; set; }
    public string? Comment { get; set; }
    public IEnumerable<TrayPricing> Lines { get; set; } = [];

    /// <summary>
    /// The delivery customer is the one the note goes to; with none, the billing customer.
    /// </summary>
    public static SaleDisplayViewModel FromSale(Sale sale, IEnumerable<PunnetType> punnetTypes, IEnumerable<Cultivar> cultivars)
        => new()
        {
            DisplayNumber = sale.GrowerSaleId.ToString(),
            SaleDate = sale.SaleDate,
            DeliveryDate = sale.DeliveryDate,
            CustomerName = sale.CustomerName,
            DeliverTo = sale.DeliveryCustomerName ?? sale.CustomerName,
            PurchaseOrder = sale.PurchaseOrder,
            ConsignmentReference = sale.ConsignmentReference,
            PalletCount = sale.PalletCount,
            TrayCount = sale.TrayCount,
            Comment = sale.Comment,
            Lines = sale.GetTrayPricings(punnetTypes, cultivars)
        };
}
