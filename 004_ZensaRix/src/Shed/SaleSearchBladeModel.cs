/*
 * Keeps the shed's list of sales and fills it from SaleLocalQuery, with either the current
 * season's sales or a search result. When the user moves the selection, it publishes the current
 * sale through an Rx subject. Rebuilding the list turns publishing off, so a refresh that restores
 * the previous sale, or a search that drops it, sends nothing. A SaleDeletedEvent on the message
 * stream triggers a refresh.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Client.Sales;
using Yummy.Client.UI;
using Yummy.Sales;
using Yummy.Types;

namespace ZensaRix.Shed
{
    /// <summary>
    /// The shed's list of this season's sales, newest first, searchable by number, order or
    /// comment. Moving the current sale publishes it on SaleSelected (null: none).
    /// </summary>
    public class SaleSearchBladeModel : NavigationViewModelBase, IDisposable
    {
        private readonly SaleLocalQuery saleQuery;
        private readonly IMessageStream messageStream;
        private readonly ObservableCollection<Sale> sales;
        private readonly Subject<Sale?> saleSelectedSubject = new Subject<Sale?>();
        private readonly int seasonStartMonth;
        /// <summary>
        /// Guards Sales_CurrentChanged, and is false only while show rebuilds the list.
        /// </summary>
        private bool selectingSwitchedOn = true;
        private string searchString = "";
        private string searchMessage = "";

        /// <summary>
        /// Parameterless constructor: an empty list, with no query and no commands.
        /// </summary>
        public SaleSearchBladeModel()
        {
            sales = new ObservableCollection<Sale>();
            Sales = new ListCollectionView(sales);
        }

        public SaleSearchBladeModel(SaleLocalQuery saleQuery, IMessageStream messageStream, int seasonStartMonth)
        {
            this.saleQuery = saleQuery;
            this.messageStream = messageStream;
            this.seasonStartMonth = seasonStartMonth;
            sales = new ObservableCollection<Sale>();
            Sales = new ListCollectionView(sales);
            Sales.CurrentChanged += Sales_CurrentChanged;
            SearchCommand = new DelegateCommand(ExecuteSearch);

            // A deleted sale leaves the list.
            this.messageStream.Subscribe<SaleDeletedEvent>(msg => Refresh());
        }

        public ListCollectionView Sales { get; private set; }

        public IObservable<Sale?> SaleSelected => saleSelectedSubject.AsObservable();

        public DelegateCommand SearchCommand { get; private set; }

        public string SearchString
        {
            get => searchString;
            set { searchString = value; OnPropertyChanged(nameof(SearchString)); }
        }

        public string SearchMessage
        {
            get => searchMessage;
            private set { searchMessage = value; OnPropertyChanged(nameof(SearchMessage)); }
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // The refresh is started and not awaited.
            _ = Refresh();
        }

        /// <summary>
        /// Reloads the sales and lists the season's, keeping the current sale without publishing
        /// a new selection.
        /// </summary>
        public async Task Refresh()
        {
            if (saleQuery == null) return;
            // The current sale's guid is taken before reloading, because show clears the list
            // before refilling it.
            var current = (Sales.CurrentItem as Sale)?.SaleGuid;
            await saleQuery.RefreshAsync();
            // The season is computed from today on every refresh, using the configured start
            // month.
            var season = YummySeason.FromDate(DateTime.Today, seasonStartMonth);
            show(await saleQuery.GetSeasonAsync(season), current);
        }

        /// <summary>
        /// Makes the sale with this guid the current one, which publishes it.
        /// </summary>
        public void SelectThisSale(Guid saleGuid)
        {
            // Looks only in the loaded list. An unknown guid leaves the selection as it is and
            // publishes nothing.
            var sale = sales.FirstOrDefault(s => s.SaleGuid == saleGuid);
            if (sale != null)
                Sales.MoveCurrentTo(sale);
        }

        private async void ExecuteSearch()
        {
            // A blank search lists the season again; otherwise the trimmed text is searched.
            // current is passed as null, so the previous selection is dropped without publishing.
            var found = string.IsNullOrWhiteSpace(searchString)
                ? await saleQuery.GetSeasonAsync(YummySeason.FromDate(DateTime.Today, seasonStartMonth))
                : await saleQuery.SearchAsync(searchString.Trim());
            show(found, null);
        }

        private void show(IEnumerable<Sale> found, Guid? current)
        {
            selectingSwitchedOn = false;
            Sales.MoveCurrentTo(null);
            sales.Clear();
            // Newest date first, and on the same date the higher sale number first. For example,
            // sales 41 and 42 of one day are listed as 42, then 41.
            foreach (var s in found.OrderByDescending(a => a.SaleDate).ThenByDescending(a => a.GrowerSaleId))
                sales.Add(s);
            // When current is null, or is not in the new list, keep is null and nothing is
            // selected.
            var keep = sales.FirstOrDefault(s => current != null && s.SaleGuid == current);
            Sales.MoveCurrentTo(keep);
            selectingSwitchedOn = true;
            // Set after the selection is restored, for example "12 sales".
            SearchMessage = $"{sales.Count} sales";
        }

        private void Sales_CurrentChanged(object? sender, EventArgs e)
        {
            // When the user clears the selection, CurrentItem is not a Sale and null is published.
            if (selectingSwitchedOn)
                saleSelectedSubject.OnNext(Sales.CurrentItem as Sale);
        }

        public void Dispose()
        {
            saleSelectedSubject.OnCompleted();
            saleSelectedSubject.Dispose();
        }
    }
}
