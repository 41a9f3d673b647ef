/*
 * Bindable display row for one pallet tray. FromPalletTray looks up the punnet type, cultivar and
 * package type to fill descriptions and names alongside the tray's own values, and ToPalletTray
 * converts the row back for saving. Only TrayCount raises a change notification, so edits to the
 * other properties do not refresh bound views. TrayTypeDisplay and SizeAndGradeText build display
 * text from the stored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Yummy.List;
using Yummy.Types;

namespace Yummy.Packing
{
    public class PalletTrayViewModel : BindableBase
    {
        #region Fields

        private int? trayCount;

        #endregion

        #region Props

        public int? Id { get; set; }

        public Guid Guid { get; set; }

        public string PalletNumber { get; set; }

        /// <summary>
        /// Raises the notification on every set, even when the value is unchanged.
        /// </summary>
        public int? TrayCount
        {
            get => trayCount;
            set
            {
                trayCount = value;
                OnPropertyChanged(nameof(TrayCount));
            }
        }

        public int? PunnetTypeId { get; set; }

        public string PunnetTypeDescription { get; set; }

        /// <summary>
        /// Holds the cultivar's integer id, which is looked up from the cultivar list by matching
        /// the tray's CultivarId guid.
        /// </summary>
        public int? CultivarId2 { get; set; }

        public Guid? CultivarId { get; set; }

        public string CultivarDescription { get; set; }

        public string Grade { get; set; }

        public string Size { get; set; }

        public decimal? TrayPrice { get; set; }

        public decimal? InnerCount { get; set; }

        public int? PackageTypeId { get; set; }

        public string PackageName { get; set; }

        public string PackageCode { get; set; }

        public string OuterName
        {
            get ;
            set ;
        }

        public string TrayTypeDisplay
        {
            get
            {
                // Avoids printing the count twice. For example, "Punnet 250g" with InnerCount 12
                // gives "Punnet 250g (12)", while a description that already ends in "12" or
                // "(12)" is returned unchanged. A null InnerCount formats as "", and every string
                // ends with "", so the description is returned as is.
                if (PunnetTypeDescription != null && (PunnetTypeDescription.EndsWith($"{InnerCount}") || PunnetTypeDescription.EndsWith($"({InnerCount})")))
                    return PunnetTypeDescription;
                return $"{PunnetTypeDescription} ({InnerCount})";
            }
        }

        public string SizeAndGradeText
        {
            get
            {
                string value;
                // Both Size and Grade empty gives "". A null or empty Size gives Grade alone, so
                // an empty Size with a null Grade returns null. A non-empty Size gives Size alone,
                // or "Size Grade" when a grade is present.
                switch (Size)
                {
                    case null when string.IsNullOrEmpty(Grade):
                        value = "";
                        break;
                    case null:
                        value = Grade;
                        break;
                    case "":
                        value = Grade;
                        break;
                    default:
                        var size = Size;
                        value = string.IsNullOrEmpty(Grade) 
                            ? size 
                            : Size + " " + Grade;
                        break;
                }
                return value;
            }
        }

        #endregion

        public PalletTray ToPalletTray()
        {
            // The casts throw InvalidOperationException when PunnetTypeId, CultivarId or TrayCount
            // is null, so all three must be set before converting.
            return new PalletTray(Id, Guid, (int)PunnetTypeId, (Guid)CultivarId, Size, Grade, (int)TrayCount,
                TrayPrice, InnerCount, PackageTypeId);
        }

        public static PalletTrayViewModel FromPalletTray(Pallet p, PalletTray t, IEnumerable<PunnetType> punnets, IEnumerable<Cultivar> cultivars,
            IEnumerable<PackageType> packageTypes)
        {
            var pt = punnets.FirstOrDefault(a => a.PunnetTypeId == t.PunnetTypeId);
            var packageType = packageTypes.FirstOrDefault(a => a.PackageTypeId == t.PackageTypeId);
            // punnets must contain the tray's punnet type; otherwise pt is null and this line
            // throws NullReferenceException.
            var punnetDescription = pt.Description;
            var lastIndex = punnetDescription.LastIndexOf(" (");
            // Strips a trailing " (…)" suffix only when it starts after index 4. For example,
            // "Punnet 250g (12)" becomes "Punnet 250g", but "Tub (6)" has " (" at index 3 and
            // keeps its suffix.
            if (lastIndex > 4)
            {
                punnetDescription = punnetDescription.Substring(0, lastIndex);
            }

            // InnerCount falls back to this default when the tray has no InnerCount of its own.
            var defaultTrayCount = punnets.Where(a => a.PunnetTypeId == t.PunnetTypeId).Select(b => b.DefaultTrayCount)
                .FirstOrDefault();

            var cultivarDescription = cultivars.Where(a => a.CultivarGuid == t.CultivarId).Select(b => b.Description)
                .FirstOrDefault();

            return new PalletTrayViewModel
            {
                Id = t.Id,
                Guid = t.Guid,
                PalletNumber = p.DisplayNumber,
                TrayCount = t.TrayCount,
                PunnetTypeId = t.PunnetTypeId,
                PunnetTypeDescription = punnetDescription,
                CultivarId2 = cultivars.Where(a => a.CultivarGuid == t.CultivarId).Select(b => b.CultivarId).FirstOrDefault(),
                CultivarId = t.CultivarId,
                CultivarDescription = cultivarDescription,
                Size = t.Size,
                Grade = t.Grade,
                TrayPrice = t.TrayPrice,
                InnerCount = t.InnerCount ?? defaultTrayCount,
                PackageTypeId = t.PackageTypeId,
                PackageName = packageType?.PackageName,
                PackageCode = packageType?.Code,
                OuterName = packageType?.OuterContainerName ?? pt?.OuterContainerName ?? "tray"
            };
        }
    }
}
