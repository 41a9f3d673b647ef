/*
 * Builds a display view model for a packed tray. It resolves the grade, punnet and cultivar
 * descriptions from the supplied lists and generates the barcode text in either the older tray
 * label format or the worker tag format.
 */
using System.Collections.Generic;
using System.Linq;
using Yummy.Hardware;
using Yummy.List;

namespace Yummy.Packing;

public static class TrayPackingExtensions
{
    public static PackedTrayVM ToVM(this PackedTray tray, IEnumerable<FruitGrade> grades, IEnumerable<PunnetType> punnets, IEnumerable<Cultivar> cultivars, bool oldPackTrayLabels = false)
    {
        // Each lookup takes the first match by id and gives null when nothing matches.
        string _size = grades.Where(a => a.Id == tray.GradingId).Select(b => b.Description).FirstOrDefault();

        string _punnet = punnets.Where(a => a.PunnetTypeId == tray.PunnetTypeId).Select(b => b.Description).FirstOrDefault();

        string _cultivar = cultivars.Where(a => a.CultivarGuid == tray.CultivarId).Select(b => b.Description).FirstOrDefault();

        string? _barcode = null;

        // A missing SequenceNumber is encoded as 0. Any exception from label generation, such as
        // the overflow MakeAPackTrayLabel34 throws for ids that are too large, is swallowed and
        // leaves the barcode null.
        try
        {
            if (oldPackTrayLabels)
                _barcode = TrayLabelViewModel.MakeAPackTrayLabel34(tray.EmployeeId, tray.PunnetTypeId, tray.SequenceNumber ?? 0).Value;
            else
                _barcode = Work.WorkerTag.MakeWorkerTagLabel(tray.EmployeeId, tray.SequenceNumber ?? 0).Value;
        }
        catch { }

        return new PackedTrayVM(tray.PackingTrayId, tray.EmployeeId, tray.PackedAt, tray.StationName, tray.PunnetTypeId, tray.SequenceNumber, tray.CultivarId, tray.GradingId, tray.PayslipId, tray.SequenceId, tray.CentralPalletNumber, _punnet, _cultivar, _size, _barcode, tray.LocationId);
    }
}
