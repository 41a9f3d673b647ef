using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.List;
using Yummy.Types;
using Yummy.Sales;

namespace Yummy.Packing;


/// <summary>
/// Pallet state changes after construction only through Apply; sale allocation, ship date, trays,
/// pallet type and a corrected packing time are all set by events.
/// </summary>
public class Pallet(// json = PalletId, SQL => CENTRALPALLETNUMBER == CentralNumber
    int? centralNumber,
    // json = FarmPalletId, SQL => VBPALLETNUMBER == GrowerPalletId
    int? growerPalletId,
    Guid palletGuid,
    DateTimeOffset packedAt,
    // json = Sector, considered optional, but always has a value, important to have value fields which can identify old clients
    string? stationName,
    // string.Empty in MS Acccess
    string? creator,
    int? saleId,
    Guid? saleGuid,

    string? growerCode,
    // SQL -> FarmPalletId => FARMPALLETNUMBER

    // when MS Access writes a pallet row, const("W") is used with no distinction between an actual grower code
    // and this temporary "W" for warehouse

    DateTime estimatedDeliveryDate,
    DateTimeOffset? dateShipped,
    DateTimeOffset? dateReceived,
    DateTimeOffset? dateContentsConfirmed,
    string? notes,
    PalletTray[] trays,
    int? palletTypeId = null)
{
    private int? centralNumber = centralNumber;
    private int? growerPalletId = growerPalletId;
    private Guid palletGuid = palletGuid;
    private DateTimeOffset packedAt = packedAt;
    private readonly string stationName = stationName;
    private string? creator = creator;
    private int? saleId = saleId;
    private Guid? saleGuid = saleGuid;
    private readonly string growerCode = growerCode;
    private DateTime estimatedDeliveryDate = estimatedDeliveryDate;
    private DateTimeOffset? dateShipped = dateShipped;
    private DateTimeOffset? dateReceived = dateReceived;
    private DateTimeOffset? dateContentsConfirmed = dateContentsConfirmed;
    private string? notes = notes;
    private PalletTray[] trays = trays;
    private int? palletTypeId = palletTypeId;

    public int? CentralNumber => centralNumber;
    public int? GrowerPalletId => growerPalletId;
    public Guid PalletGuid => palletGuid;
    public DateTimeOffset PackedAt => packedAt;
    public string? StationName => stationName;
    public string? Creator => creator;
    public int? SaleId => saleId;
    public Guid? SaleGuid => saleGuid;
    public string? GrowerCode => growerCode;
    public DateTime EstimatedDeliveryDate => estimatedDeliveryDate;
    public DateTimeOffset? DateShipped => dateShipped;
    public DateTimeOffset? DateReceived => dateReceived;
    public DateTimeOffset? DateContentsConfirmed => dateContentsConfirmed;
    public string? Notes => notes;
    public PalletTray[] Trays => trays;
    public int? PalletTypeId => palletTypeId;

    /// <summary>
    /// Prefers the central number, then the grower pallet id with "-access" appended, and otherwise
    /// the first six hex digits of the guid, for example "3f2a9c".
    /// </summary>
    public string DisplayNumber
    {
        get
        {
            if (CentralNumber != null)
            {
                return CentralNumber.ToString()!;
            }
            
            if(GrowerPalletId != null)
            {
                return GrowerPalletId.ToString() + "-access";
            }

            return palletGuid.ToString("N").Substring(0,6);
        }
    }

    /// <summary>
    /// Sum of each tray's face-value weight; a pallet with no trays gives zero.
    /// </summary>
    public double CalculateWeightFaceValueKgs(IEnumerable<PunnetType> allPunnets)
    {
        return trays.Sum(a => a.CalculateWeightFaceValueKgs(allPunnets));
    }

    public void Apply(IEnvelope<SaleShippedEvent> e)
    {
        dateShipped = e.TBody.DateShipped;
    }

    public void Apply(IEnvelope<PalletFixedEvent> e)
    {
        palletTypeId = e.TBody.PalletTypeId;
        trays = e.TBody.Trays;
        packedAt = e.TBody.PackedAt ?? packedAt;
    }

    public void Apply(IEnvelope<PalletAddedToSaleEvent> e)
    {
        saleGuid = e.TBody.SaleGuid;
        saleId = e.TBody.GrowerSaleId;
    }

    /// <summary>
    /// Clears the allocation only when the removal names this pallet's current sale guid, so a
    /// removal for a different sale leaves it alone.
    /// </summary>
    public void Apply(IEnvelope<PalletRemovedFromSaleEvent> e)
    {
        if(saleGuid == e.TBody.SaleGuid)
        {
            saleGuid = null;
            saleId = null;
        }
    }

    public void Apply(IEnvelope<SaleDeletedEvent> e)
    {
        // Matches on guid only when the event carries one; otherwise on sale id. A null sale id
        // in the event matches no pallet by id.
        if ((e.TBody.SaleGuid != null && e.TBody.SaleGuid == saleGuid)
            || (e.TBody.SaleId != null && e.TBody.SaleId == saleId))
        {
            saleGuid = null;
            saleId = null;
        }
    }
}
