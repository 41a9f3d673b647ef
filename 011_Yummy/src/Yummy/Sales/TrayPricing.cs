using System.Reactive.Linq;
using System.Reactive.Subjects;
using Yummy.Types;

namespace Yummy.Sales
{
    /// <summary>
    /// One priced line of a sale: trays alike in punnet type (TrayType), cultivar, grade, size,
    /// inner count and price, with the guids of the pallet trays it stands for.
    /// </summary>
    public record TrayPricing(int PunnetTypeId, string TrayType, Guid CultivarId, string Cultivar, string Grade, string Size,
        decimal? InnerCount, decimal? TrayPrice, int TrayCount, Guid[] PalletTrayGuids)
    {
        public decimal? LineTotal => TrayPrice * TrayCount;
    }

    /// <summary>
    /// A priced line shown on a sale. Setting a new tray price publishes a SaleTraysPricedEvent
    /// for the line's trays on PriceChanged.
    /// </summary>
    public class TrayPricingVM : BindableBase
    {
        private readonly Subject<SaleTraysPricedEvent> priceChanged = new();
        private readonly TrayPricing record;
        private readonly Guid saleGuid;
        private decimal? trayPrice;
        private bool isEditing;

        public TrayPricingVM(TrayPricing record, Guid saleGuid)
        {
            this.record = record;
            this.saleGuid = saleGuid;
            trayPrice = record.TrayPrice;
        }

        public static IEnumerable<TrayPricingVM> FromRecords(IEnumerable<TrayPricing> records, Guid saleGuid)
            => records.Select(a => new TrayPricingVM(a, saleGuid)).ToArray();

        public IObservable<SaleTraysPricedEvent> PriceChanged => priceChanged.AsObservable();

        public int TrayCount => record.TrayCount;
        public string TrayType => record.TrayType;
        public decimal? InnerCount => record.InnerCount;
        public string Grade => record.Grade;
        public string Size => record.Size;
        public string Cultivar => record.Cultivar;
        public decimal? LineTotal => TrayPrice * TrayCount;

        public bool IsEditing
        {
            get => isEditing;
            set => SetProperty(ref isEditing, value);
        }

        public decimal? TrayPrice
        {
            get => trayPrice;
            set
            {
                if (value == trayPrice) return;
                trayPrice = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(LineTotal));
                priceChanged.OnNext(new SaleTraysPricedEvent(Guid.NewGuid(), saleGuid, record.PalletTrayGuids, value));
            }
        }
    }

    /// <summary>
    /// A kind of charge taken off a sale; Taxable charges attract GST.
    /// </summary>
    public record SaleChargeType(int Id, string Description, bool Taxable)
    {
        /// <summary>
        /// The charge types a sale offers. The sale office applies its defaults by these ids:
        /// royalty 2, GST 3, loan repayment 5, commission 6.
        /// </summary>
        public static IEnumerable<SaleChargeType> GetDefaultList() =>
        [
            new(1, "Freight", true),
            new(2, "Royalty", true),
            new(3, "GST", false),
            new(4, "Other", true),
            new(5, "Loan repayment", false),
            new(6, "Commission", true),
        ];
    }
}
