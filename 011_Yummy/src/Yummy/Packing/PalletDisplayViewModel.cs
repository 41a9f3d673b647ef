/*
 * Builds a bindable, display-ready snapshot of a Pallet. FromPallet copies the pallet's dates,
 * creator and number, resolves its pallet type from a supplied list, and maps each tray through
 * PalletTrayViewModel.FromPalletTray. It also turns sale and shipping state into display text.
 * Grower codes come from the supplied Organisation, not from the pallet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Yummy.Central;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing;

public class PalletDisplayViewModel : BindableBase
{
    public DateTimeOffset PackedAt { get; set; }
    public string? Creator { get; set; }
    public string? DisplayNumber { get; set; }
    public DateTime EstimatedDeliveryDate { get; set; }
    public ObservableCollection<PalletTrayViewModel> Trays { get; private set; }

    /// <summary>
    /// Sums the per-tray counts on every read, counting a null as zero, so trays of 3, null and 5
    /// give 8.
    /// </summary>
    public int TrayCount => Trays.Sum(a => a.TrayCount.GetValueOrDefault(0));

    public string? SaleDescription { get; private set; }
    public string? StationName { get;private set; }
    public string? ShippedStatus { get; private set; }
    public DateTimeOffset? DateShipped { get; private set; }
    public bool IsShipped { get; private set; }

    public bool IsFake { get; private set; }
    public string? GrowerCode { get; private set; }

    public string? GrowerShortCode { get; private set; }

    public int PalletTypeId { get; set; }
    public string? PalletTypeName { get; set; }

    public string? PalletTypeCode { get; set; }

    /// <summary>
    /// The pallet type is looked up by the pallet's PalletTypeId, or by 1 when that is null; the
    /// first match wins if several share the id.
    /// </summary>
    public static PalletDisplayViewModel FromPallet(Pallet p,
        Organisation org,
        IEnumerable<PunnetType> punnets,
        IEnumerable<Cultivar> cultivars,
        IEnumerable<PalletType> palletTypes,
        IEnumerable<PackageType> packageTypes)
    {
        // take the first found, pallet should only have one palletType
        var pt = palletTypes.FirstOrDefault(a => a.PalletTypeId == (p.PalletTypeId ?? 1));

        // ShippedStatus is "Shipped" once DateShipped is set; otherwise it is "In Stock" when a
        // central number exists and "MS Access generated pallet" when it does not. When no pallet
        // type matches, PalletTypeId keeps the pallet's own id or 1, the name becomes "Unknown
        // pallet" and the code is empty. A null SaleId shows as "Unallocated".
        return new PalletDisplayViewModel
        {
            PackedAt = p.PackedAt,
            Creator = p.Creator,
            DisplayNumber = p.DisplayNumber,
            EstimatedDeliveryDate = p.EstimatedDeliveryDate,
            Trays = new ObservableCollection<PalletTrayViewModel>(p.Trays.Select(t => PalletTrayViewModel.FromPalletTray(p, t, punnets, cultivars, packageTypes))),
            SaleDescription = p.SaleId == null ? "Unallocated" : p.SaleId.ToString(),
            StationName = p.StationName,
            ShippedStatus = p.DateShipped == null ? p.CentralNumber != null ?  "In Stock" : "MS Access generated pallet" : "Shipped",
            DateShipped = p.DateShipped == null ? null : p.DateShipped,
            IsShipped = p.DateShipped != null,
            GrowerCode = org.Code,
            GrowerShortCode = org.ShortCode,
            PalletTypeId = pt?.PalletTypeId ?? p.PalletTypeId ?? 1,
            PalletTypeName = pt?.Name ?? "Unknown pallet",
            PalletTypeCode = pt?.Code ?? string.Empty
        };
    }
}
