using System.Collections.Generic;
using System.Linq;
using Yummy.List;
using Yummy.Packing;

namespace ZensaRix.Sales;

/// <summary>
/// A pallet allocated to the sale being worked on, with its trays as display rows.
/// </summary>
public class AssignedPalletViewModel
{
    public AssignedPalletViewModel(Pallet p, IEnumerable<PunnetType> punnetTypes, IEnumerable<Cultivar> cultivars,
        IEnumerable<PalletType> palletTypes, IEnumerable<PackageType> packageTypes)
    {
        DisplayNumber = p.DisplayNumber;
        PackedAt = p.PackedAt;
        // A pallet with no type is the first type, as PalletDisplayViewModel reads it.
        PalletTypeName = palletTypes.FirstOrDefault(a => a.PalletTypeId == (p.PalletTypeId ?? 1))?.Name ?? "Unknown pallet";
        Trays = p.Trays.Select(t => PalletTrayViewModel.FromPalletTray(p, t, punnetTypes, cultivars, packageTypes)).ToArray();
    }

    public string DisplayNumber { get; }
    public System.DateTimeOffset PackedAt { get; }
    public string PalletTypeName { get; }
    public IEnumerable<PalletTrayViewModel> Trays { get; }

    public int? TrayCount => Trays.Sum(a => a.TrayCount ?? 0);
}
