using Yummy.List;
using Yummy.Packing;
using Yummy.Types;

namespace Yummy.Sales;

/// <summary>
/// A sale of packed pallets to a customer, with the charges taken off it and the payments made.
/// Trays are priced per tray (PalletTray.TrayPrice); unpriced trays have no price yet.
/// </summary>
public partial class Sale(
    string orgCode,
    int growerSaleId,
    Guid? saleGuid,
    DateTimeOffset createdAt,
    DateTimeOffset modifiedAt,
    string creator,
    string modifier,
    int saleTypeId,
    int customerId,
    string purchaseOrder,
    DateTime saleDate,
    int? deliverToCustomer,
    string invoiceNumber,
    Pallet[] pallets,
    string deliveryCustomerName,
    DateTime deliveryDate,
    DateTimeOffset? dateShipped,
    DateTimeOffset? dateReceived,
    DateTimeOffset? datePosted,
    bool isFinalised,
    SaleCharge[] charges,
    string? comment,
    string? customerName,
    int? saleId,
    SalePayment[] payments,
    string? consignmentReference = null)
{
    public string OrgCode { get; private set; } = orgCode;
    public int GrowerSaleId { get; private set; } = growerSaleId;
    public Guid? SaleGuid { get; private set; } = saleGuid;
    public DateTimeOffset CreatedAt { get; private set; } = createdAt;
    public DateTimeOffset ModifiedAt { get; private set; } = modifiedAt;
    public string Creator { get; private set; } = creator;
    public string Modifier { get; private set; } = modifier;
    public int SaleTypeId { get; private set; } = saleTypeId;
    public int CustomerId { get; private set; } = customerId;
    public string PurchaseOrder { get; private set; } = purchaseOrder;
    public DateTime SaleDate { get; private set; } = saleDate;
    public int? DeliverToCustomer { get; private set; } = deliverToCustomer;
    public string InvoiceNumber { get; private set; } = invoiceNumber;
    public Pallet[] Pallets { get; private set; } = pallets ?? [];
    public string DeliveryCustomerName { get; private set; } = deliveryCustomerName;
    public DateTime DeliveryDate { get; private set; } = deliveryDate;
    public DateTimeOffset? DateShipped { get; private set; } = dateShipped;
    public DateTimeOffset? DateReceived { get; private set; } = dateReceived;
    public DateTimeOffset? DatePosted { get; private set; } = datePosted;
    public bool IsFinalised { get; private set; } = isFinalised;
    public SaleCharge[] Charges { get; private set; } = charges ?? [];
    public string? Comment { get; private set; } = comment;
    public string? CustomerName { get; private set; } = customerName;
    public int? SaleId { get; private set; } = saleId;
    public SalePayment[] Payments { get; private set; } = payments ?? [];
    public string? ConsignmentReference { get; private set; } = consignmentReference;

    public IEnumerable<PalletTray> Trays => Pallets.SelectMany(a => a.Trays);

    public int PalletCount => Pallets.Length;
    public int TrayCount => Trays.Sum(a => a.TrayCount);
    public int UnpricedTrays => Trays.Where(a => !a.TrayPrice.HasValue).Sum(a => a.TrayCount);

    /// <summary>
    /// What the priced trays fetched; the charges come off it to give SalesNet, and the payments
    /// off that to give AmountOwing.
    /// </summary>
    public decimal SalesGross => Trays.Sum(a => a.GetLinePrice() ?? 0m);
    public decimal TotalCharges => Charges.Sum(a => a.Amount);
    public decimal SalesNet => SalesGross - TotalCharges;
    public decimal AmountPaid => Payments.Sum(a => a.Amount);
    public decimal AmountOwing => SalesNet - AmountPaid;

    /// <summary>
    /// Names looked up from the customer list by CustomerId and DeliverToCustomer.
    /// </summary>
    public void ApplyCustomerName(string? name) => CustomerName = name;
    public void ApplyDeliveryCustomerName(string? name) => DeliveryCustomerName = name!;

    /// <summary>
    /// The sale's trays as priced lines: trays alike in punnet type, cultivar, grade, size, inner
    /// count and price make one line, whatever pallet they stand on.
    /// </summary>
    public IEnumerable<TrayPricing> GetTrayPricings(IEnumerable<PunnetType> punnetTypes, IEnumerable<Cultivar> cultivars)
        => Trays.GroupBy(t => (t.PunnetTypeId, t.CultivarId, t.Grade, t.Size, t.InnerCount, t.TrayPrice))
            .Select(g => new TrayPricing(g.Key.PunnetTypeId,
                punnetTypes.FirstOrDefault(p => p.PunnetTypeId == g.Key.PunnetTypeId)?.Description ?? "",
                g.Key.CultivarId, cultivars.FirstOrDefault(c => c.CultivarGuid == g.Key.CultivarId)?.Description ?? "",
                g.Key.Grade, g.Key.Size, g.Key.InnerCount, g.Key.TrayPrice, g.Sum(t => t.TrayCount), g.Select(t => t.Guid).ToArray()))
            .ToArray();

    /// <summary>
    /// The price a tray of each punnet type fetched in each week of sale: the tray-weighted mean of
    /// the priced trays, so 10 trays at 30 and 30 at 34 give 33. A punnet type sold unpriced all
    /// week has no price. Each comes with the fruit a tray of it holds.
    /// </summary>
    public static IEnumerable<PunnetWeeklyPrice> EstimateWeeklyPrices(Sale[] sales, IEnumerable<PunnetType> punnetTypes)
    {
        var punnets = punnetTypes.ToArray();
        return sales
            .SelectMany(s => s.Trays.Select(t => (Week: YummyWeek.FromDate(s.SaleDate), Tray: t)))
            .GroupBy(a => (a.Week.StartDate, a.Tray.PunnetTypeId))
            .Select(g =>
            {
                var priced = g.Where(a => a.Tray.TrayPrice.HasValue).ToArray();
                var trays = priced.Sum(a => a.Tray.TrayCount);
                decimal? price = trays == 0 ? null : priced.Sum(a => a.Tray.TrayPrice!.Value * a.Tray.TrayCount) / trays;
                var punnet = punnets.FirstOrDefault(a => a.PunnetTypeId == g.Key.PunnetTypeId);
                var trayKgs = punnet == null ? 0 : punnet.DefaultTrayCount * punnet.Weight / 1000.0;
                return new PunnetWeeklyPrice(g.First().Week, g.Key.PunnetTypeId, price, trayKgs);
            })
            .ToArray();
    }

    /// <summary>
    /// What each cultivar's trays fetched and weighed. A tray without its own price is valued at
    /// the week's price for its punnet type, and at nothing when the week has none. Cultivars
    /// with no trays are left out.
    /// </summary>
    public static IEnumerable<(Cultivar, decimal, decimal?)> SumCultivarSales(Sale[] sales, List<PunnetWeeklyPrice> prices, IEnumerable<Cultivar> cultivars)
    {
        var trays = sales.SelectMany(s => s.Trays.Select(t =>
        {
            var week = YummyWeek.FromDate(s.SaleDate).StartDate;
            var estimate = prices.FirstOrDefault(p => p.Week.StartDate == week && p.PunnetTypeId == t.PunnetTypeId);
            return (t.CultivarId,
                Value: t.TrayCount * (t.TrayPrice ?? estimate?.TrayPrice ?? 0m),
                Kgs: (decimal)(t.TrayCount * (estimate?.TrayKgs ?? 0)));
        })).ToArray();
        return cultivars
            .Select(c => (Cultivar: c, Trays: trays.Where(t => t.CultivarId == c.CultivarGuid).ToArray()))
            .Where(a => a.Trays.Length > 0)
            .Select(a => (a.Cultivar, a.Trays.Sum(t => t.Value), (decimal?)a.Trays.Sum(t => t.Kgs)))
            .ToArray();
    }
}

/// <summary>
/// The price a tray of a punnet type fetched in a week, and the kgs a tray of it holds.
/// </summary>
public record PunnetWeeklyPrice(YummyWeek Week, int PunnetTypeId, decimal? TrayPrice, double TrayKgs);

/// <summary>
/// A charge taken off a sale, such as freight or royalties.
/// </summary>
public record SaleCharge(Guid SaleChargeGuid, int? SaleChargeId, int SaleId, int ChargeTypeId, string Description, decimal Amount, bool Taxable);

/// <summary>
/// A payment received for a sale.
/// </summary>
public record SalePayment(int? SalePaymentId, int SaleId, DateTime PaidOn, decimal Amount, string Notes, DateTimeOffset CreatedAt);
