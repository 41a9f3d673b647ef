using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.Sales;
using Yummy.Types;

namespace ZensaRix.Sales;

/// <summary>
/// A charge on the sale being worked on, or the pending one being entered. Save publishes it as
/// added and Delete as taken off; neither changes the sale itself.
/// </summary>
public class SaleChargeVM : BindableBase
{
    private readonly SaleCharge record;
    private readonly Guid saleGuid;
    private readonly IEnumerable<SaleChargeType> chargeTypes;
    private string description;
    private decimal amount;
    private int chargeTypeId;

    public SaleChargeVM(SaleCharge record, Guid saleGuid, IEnumerable<SaleChargeType> chargeTypes)
    {
        this.record = record;
        this.saleGuid = saleGuid;
        this.chargeTypes = chargeTypes;
        description = record.Description;
        amount = record.Amount;
        chargeTypeId = record.ChargeTypeId;
    }

    public static IEnumerable<SaleChargeVM> FromRecords(IEnumerable<SaleCharge> records, Guid saleGuid, IEnumerable<SaleChargeType> chargeTypes)
        => records.Select(a => new SaleChargeVM(a, saleGuid, chargeTypes)).ToArray();

    public string Description { get => description; set => SetProperty(ref description, value); }
    public decimal Amount { get => amount; set => SetProperty(ref amount, value); }
    public int ChargeTypeId { get => chargeTypeId; set => SetProperty(ref chargeTypeId, value); }

    /// <summary>
    /// The charge as entered; it is taxable when its charge type is.
    /// </summary>
    public SaleChargeAddedEvent Save()
    {
        var taxable = chargeTypes.FirstOrDefault(a => a.Id == chargeTypeId)?.Taxable ?? record.Taxable;
        var charge = record with { ChargeTypeId = chargeTypeId, Description = description, Amount = amount, Taxable = taxable };
        return new SaleChargeAddedEvent(Guid.NewGuid(), saleGuid, charge);
    }

    public SaleChargeDeletedEvent Delete()
        => new SaleChargeDeletedEvent(Guid.NewGuid(), saleGuid, record.SaleChargeGuid);
}
