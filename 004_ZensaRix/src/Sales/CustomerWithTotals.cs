using System.Collections.Generic;
using System.Linq;
using Yummy.Sales;
using Yummy.Types;

namespace ZensaRix.Sales;

/// <summary>
/// A customer's season totals: what its sales still owe and how many of their trays are unpriced.
/// </summary>
public class CustomerWithTotals
{
    public int CustomerId { get; init; }
    public string? Name { get; init; }
    public int SaleCount { get; init; }
    public decimal Owing { get; init; }
    public decimal TraysUnpriced { get; init; }

    /// <summary>
    /// One row per effective customer: the customer a sale is delivered to where it names one,
    /// else the customer who bought it, so each sale counts once. Rows come in name order.
    /// </summary>
    public static IEnumerable<CustomerWithTotals> FromSeasonSalesEffectiveCustomer(IEnumerable<Sale> seasonSales, YummySeason season)
        => seasonSales
            .GroupBy(s => s.DeliverToCustomer ?? s.CustomerId)
            .Select(g => new CustomerWithTotals
            {
                CustomerId = g.Key,
                Name = g.Select(s => s.DeliverToCustomer.HasValue ? s.DeliveryCustomerName : s.CustomerName).FirstOrDefault(n => n != null),
                SaleCount = g.Count(),
                Owing = g.Sum(s => s.AmountOwing),
                TraysUnpriced = g.Sum(s => s.UnpricedTrays)
            })
            .OrderBy(c => c.Name)
            .ToArray();

    public override string ToString() => $"{Name}  owing {Owing:C}";
}
