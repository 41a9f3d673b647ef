/*
 * Fills a list of pallets from a local pallet query, either by free-text search or by a named
 * time-window query, and exposes it through a ListCollectionView whose filter narrows it as the
 * user types. Selection changes and explicit choices are pushed out as observables. Adding a
 * pallet to a sale depends on the sale currently being worked on and on a list of pallet guids
 * already sent for adding. Message-stream events either re-run the last query or replace one
 * pallet in place. The selectingSwitchedOn flag silences selection notifications while the code
 * moves the current item itself, and queryGeneration drops results from queries that a newer one
 * has overtaken.
 */
using Prism.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Client;
using Yummy.Client.Packing;
using Yummy.Client.UI;
using Yummy.Packing;
using Yummy.Sales;
using Yummy.Types;

namespace ZensaRix.Shed
{
    public class PalletSearchBladeModel : NavigationViewModelBase, IDisposable
    {
        /// <summary>
        /// These strings are both the Queries list offered for binding and the case labels in
        /// RunQuery; any other string falls to the default 48-hour window.
        /// </summary>
        public const string QueryToday = "Today";
        public const string Query48Hrs = "48 hrs";
        public const string QueryWeek = "Week";
        public const string QueryForgotten = "Forgotten";
        public const string QuerySeason = "Season";

        // dependencies
        private readonly PalletLocalQuery palletQuery;
        private readonly IMessageStream messageStream;

        /// <summary>
        /// While true, applySearchCriteria returns at once, so typing during a load does not
        /// filter.
        /// </summary>
        private bool isSearching;
        private ObservableCollection<Pallet> pallets;
        private YummySeason currentSeason;
        private bool started;

        /// <summary>
        /// Set only when a RunQuery completes; Refresh and delayedRefresh re-run it, and while it
        /// is still null they hit the default 48-hour case.
        /// </summary>
        private string lastQuery;
        /// <summary>
        /// Incremented at the start of every RunQuery so that a query whose results arrive after a
        /// newer one started can tell it is stale.
        /// </summary>
        private int queryGeneration;

        /// <summary>
        /// Fills the list from createTestPallets and leaves palletQuery, messageStream and the four
        /// commands unset.
        /// </summary>
        public PalletSearchBladeModel()
        {
            var q = new PalletNullQuery();
            this.pallets = new ObservableCollection<Pallet>(q.createTestPallets());
            this.Pallets = new ListCollectionView(this.pallets);
            this.Queries = new[] { QueryToday, Query48Hrs, QueryWeek, QueryForgotten, QuerySeason };
            this.SearchMessage = $"{this.pallets.Count} today";

            palletsBeingAdded = new List<Guid>();
        }

        public PalletSearchBladeModel(PalletLocalQuery palletQuery, IMessageStream messageStream, int seasonStartMonth)
        {
            this.palletQuery = palletQuery;
            this.messageStream = messageStream;

            this.pallets = new ObservableCollection<Pallet>();
            this.Pallets = new ListCollectionView(this.pallets);

            // Every move of the view's current item becomes a PalletSelected notification unless
            // selectingSwitchedOn is false; Dispose removes this handler.
            this.Pallets.CurrentChanged += this.Pallets_CurrentChanged;
            this.SearchCommand = new DelegateCommand(this.ExecuteSearchCommand);
            this.RunQueryCommand = new DelegateCommand<string>(this.ExecuteRunQueryCommand);
            this.ChoosePalletCommand = new DelegateCommand<Pallet>(this.ExecuteChosen);
            // CanExecuteAdded decides availability, so RaiseCanExecuteChanged is called wherever
            // the sale, the pending list or the pallets change.
            this.TryToAddPalletToSaleCommand = new DelegateCommand<Pallet>(this.ExecuteAdded, this.CanExecuteAdded);

            this.Queries = new[] { QueryToday, Query48Hrs, QueryWeek, QueryForgotten, QuerySeason };
            this.SearchMessage = $"no results";
            // Computed once here, so Forgotten and Season keep using this season's StartDate for
            // the life of the model.
            this.currentSeason = YummySeason.FromDate(DateTime.Today, seasonStartMonth);

            // subscribe to messages
            this.messageStream.Subscribe<SaleBeingWorkedOnMessage>(this.onSaleBeingWorkedOn);
            this.messageStream.Subscribe<PalletDeletedEvent>(this.onPalletDeleted);
            this.messageStream.Subscribe<PalletAddedToSaleEvent>(this.onPalletAddedToSale);
            this.messageStream.Subscribe<PalletRemovedFromSaleEvent>(this.onPalletRemovedFromSale);
            this.messageStream.Subscribe<SaleDeletedEvent>(this.onSaleDeleted);
            this.messageStream.Subscribe<SaleShippedEvent>(this.onSaleShipped);

            this.palletsBeingAdded = new List<Guid>();
        }

        #region Bound properties

        private string searchString = "";
        private string searchMessage = "";
        private bool selectingSwitchedOn = true;

        public bool IsSearching
        {
            get => isSearching;
            set
            {
                isSearching = value;
                OnPropertyChanged(nameof(IsSearching));
            }
        }

        public ListCollectionView Pallets { get; private set; }

        public string SearchString
        {
            get => searchString;
            set
            {
                // Lowercased and stripped of leading spaces before filtering; a null value would
                // throw on ToLower.
                this.searchString = value.ToLower().TrimStart(' ');
                this.applySearchCriteria();
            }
        }

        public string SearchMessage
        {
            get => searchMessage;
            private set
            {
                this.searchMessage = value; OnPropertyChanged(nameof(this.SearchMessage));
            }
        }

        public string[] Queries { get; private set; }

        #endregion

        #region child event

        private readonly Subject<Pallet> palletSelectedSubject = new Subject<Pallet>();
        private readonly Subject<Pallet> palletChosenSubject = new Subject<Pallet>();
        public IObservable<Pallet> PalletSelected => this.palletSelectedSubject.AsObservable();
        public IObservable<Pallet> PalletChosen => this.palletChosenSubject.AsObservable();

        #endregion

        #region command event

        private readonly Subject<Pallet> palletAddedSubject = new Subject<Pallet>();
        public IObservable<Pallet> PalletAdded => this.palletAddedSubject.AsObservable();

        #endregion

        #region Commands

        public DelegateCommand SearchCommand { get; private set; }
        public DelegateCommand<string> RunQueryCommand { get; private set; }
        public DelegateCommand<Pallet> ChoosePalletCommand { get; private set; }
        public DelegateCommand<Pallet> TryToAddPalletToSaleCommand { get; private set; }

        private async void ExecuteSearchCommand()
        {
            this.IsSearching = true;

            // Clearing the current item raises CurrentChanged, so PalletSelected subscribers
            // receive null before the list empties.
            this.Pallets.MoveCurrentTo(null);
            this.pallets.Clear();
            this.Pallets.Filter = null;
            this.SearchMessage = $"searching...";
            var s = this.searchString;

            // The backing field is blanked directly so the filter is not reapplied; the
            // notification only clears the bound text.
            this.searchString = "";
            OnPropertyChanged(nameof(this.SearchString));

            var results = (await palletQuery.SearchAsync(s)).ToList();
            results.ForEach(a => pallets.Add(a));

            // Several results leave nothing selected, while exactly one result is selected and so
            // emitted through PalletSelected.
            if (this.pallets.Count > 1)
            {
                this.Pallets.MoveCurrentTo(null);
            }
            else if (this.pallets.Count == 1)
            {
                this.Pallets.MoveCurrentToPosition(0);
            }

            this.SearchMessage = $"{this.pallets.Count} results";
            this.IsSearching = false;
        }

        private async void ExecuteRunQueryCommand(string query)
        {
            await this.RunQuery(query);
        }
        
        private void ExecuteChosen(Pallet pallet)
        {
            // CanExecuteAdded stays false until the next SaleBeingWorkedOnMessage sets a sale
            // again.
            this.saleBeingWorkedOn = null;  // if we choose this, we can't add to sale
            this.palletChosenSubject.OnNext(pallet);
            this.TryToAddPalletToSaleCommand.RaiseCanExecuteChanged();
        }

        private void ExecuteAdded(Pallet pallet)
        {
            // The guid is recorded before anything is published, so the same pallet cannot be
            // offered again while its add is in flight; RunQuery clears this list.
            palletsBeingAdded.Add(pallet.PalletGuid);
            this.TryToAddPalletToSaleCommand.RaiseCanExecuteChanged();
            this.palletAddedSubject.OnNext(pallet);
        }

        private bool CanExecuteAdded(Pallet pallet)
        {
            // True only for a non-null pallet while a sale is being worked on, when the pallet has
            // neither a sale guid nor a sale id and is not already pending.
            return pallet != null
                && this.saleBeingWorkedOn.HasValue
                && pallet.SaleGuid == null
                && pallet.SaleId==null
                && !palletsBeingAdded.Contains(pallet.PalletGuid);
        }

        #endregion

        #region Implementation

        public async Task RunQuery(string query, bool fireSelected = true)
        {
            var generation = ++this.queryGeneration;
            this.IsSearching = true;
            // With fireSelected false only this first clearing of the current item is silent;
            // later selection moves still notify.
            if (!fireSelected)
            {
                this.selectingSwitchedOn = false;
            }
            this.Pallets.MoveCurrentTo(null);
            if (!fireSelected)
            {
                this.selectingSwitchedOn = true;
            }
            this.pallets.Clear();
            this.Pallets.Filter = null;
            this.SearchMessage = $"searching...";
            this.searchString = "";
            OnPropertyChanged(nameof(this.SearchString));

            var queryDate = default(DateTime);
            IEnumerable<Pallet> palletResults;

            switch (query)
            {
                // At or before 4 a.m. the window starts at 18:00 the previous day, otherwise at
                // 04:00 today: at 03:30 Hour is 3 so it starts at 18:00 yesterday, at 09:00 it
                // starts at 04:00 today, and since Hour is 4 at 04:59 that still counts as early.
                case QueryToday: queryDate = DateTime.Now.Hour <= 4 ? DateTime.Today.AddHours(-6) : DateTime.Today.AddHours(4); break;
                case Query48Hrs: queryDate = DateTime.Now.AddDays(-2); break;
                case QueryWeek: queryDate = DateTime.Today.AddDays(-7); break;
                // Forgotten fetches the same range as Season and is narrowed after the fetch.
                case QueryForgotten: queryDate = this.currentSeason.StartDate; break;
                case QuerySeason: queryDate = currentSeason.StartDate; break;
                default: queryDate = DateTime.Now.AddDays(-2); break;
            }

            palletResults = await palletQuery.GetSinceAsync(queryDate);
            // If another RunQuery began during the await its generation is higher: Week takes 1,
            // Today takes 2, and when Week's results return 1 differs from 2 so they are
            // discarded.
            if (generation != this.queryGeneration) { return; }

            // forgotten pallets compared to the probable date of the last sale
            var fourDaysAgo = DateTime.Today;
            fourDaysAgo = fourDaysAgo.AddDays(-4);
            // Keeps pallets packed before midnight four days ago that belong to no sale: on the
            // 10th the cutoff is the 6th at 00:00.
            if (query == QueryForgotten)
            {
                palletResults = palletResults.Where(a => a.PackedAt < fourDaysAgo
                    && a.SaleGuid ==null
                    && a.SaleId == null);
            }
            // Results are listed newest packed first.
            foreach (var p in palletResults.OrderByDescending(a => a.PackedAt).ToList())
            {
                this.pallets.Add(p);
            }

            // Filter was reset above, so the view count is the full result count.
            var countText = this.Pallets.Count == 1 ? "1 result" : $"{this.Pallets.Count} results";
            this.SearchMessage = $"{query}:{countText}";

            this.IsSearching = false;
            lastQuery = query;
            // Pending adds are forgotten once the list reloads, and the command is re-evaluated
            // once more after 100 ms.
            palletsBeingAdded.Clear();
            this.TryToAddPalletToSaleCommand.RaiseCanExecuteChanged();
            await Task.Delay(100);
            this.TryToAddPalletToSaleCommand.RaiseCanExecuteChanged();
        }

        public void ChooseSelectedPallet()
        {
            // CurrentItem may be null, in which case ExecuteChosen publishes null through
            // PalletChosen.
            var pallet = this.Pallets.CurrentItem as Pallet;
            this.ExecuteChosen(pallet);
        }

        private void Pallets_CurrentChanged(object sender, EventArgs e)
        {
            Pallet pallet = this.Pallets.CurrentItem as Pallet;
            if (this.selectingSwitchedOn)
            {
                this.palletSelectedSubject.OnNext(pallet);
            }
        }
        private void applySearchCriteria()
        {
            if (isSearching) { return; }
            Pallets.MoveCurrentTo(null);
            this.Pallets.Filter = new Predicate<object>(obj =>
            {
                if (obj == null) { return false; }
                // Pallets with a central number match when its text contains the search anywhere;
                // others match when the guid text starts with it, and because Guid.ToString gives
                // lowercase hex, the lowercased input can match: "12" matches number 3120 or a
                // guid starting "12ab".
                if ((obj as Pallet).CentralNumber.HasValue)
                {
                    if( (obj as Pallet).CentralNumber.ToString().Contains(this.searchString)){
                        return true;
                    }
                    return false;
                }
                else if( (obj as Pallet).PalletGuid.ToString().StartsWith(this.searchString))
                {
                    return true;
                }
                return false;
            });
            // The view's Count reflects only items passing the new filter.
            var text = this.Pallets.Count == 1 ? "1 result" : $"{this.Pallets.Count} results";
            this.SearchMessage = text;
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // Only the first navigation loads data, using the 48-hour query; later navigations
            // keep the current list.
            if (!this.started)
            {
                this.started = true;
                this.ExecuteRunQueryCommand(Query48Hrs);
            }
        }

        public Task Refresh()
        {
            // Re-runs the last query with the first selection clear silenced.
            return this.RunQuery(this.lastQuery, false);
        }

        public void ChooseThisPallet(Guid palletGuid)
        {
            // Only pallets in the current list can be chosen; an unknown guid does nothing.
            var p = this.pallets.FirstOrDefault(a => a.PalletGuid == palletGuid);
            if (p != null)
            {
                this.selectingSwitchedOn = false;
                Pallets.MoveCurrentTo(p);
                this.selectingSwitchedOn = true;
                this.ExecuteChosen(p);
            }
        }

        #endregion

        #region event subscribtions

        private Guid? saleBeingWorkedOn;
        private List<Guid> palletsBeingAdded;
        private bool isDisposed;

        private void onSaleBeingWorkedOn(IEnvelope<SaleBeingWorkedOnMessage> msg)
        {
            // Records the target sale so pallets without a sale become addable.
            this.saleBeingWorkedOn = msg.TBody.SaleGuid;
            this.TryToAddPalletToSaleCommand.RaiseCanExecuteChanged();
        }

        private async Task onPalletAddedToSale(IEnvelope<PalletAddedToSaleEvent> msg)
        {
            // The added pallet is fetched again and replaced in place, so its new sale fields
            // disable adding it.
            this.updatePallet(await palletQuery.GetAsync(msg.TBody.PalletGuid));
        }
        private Task onPalletDeleted(IEnvelope<PalletDeletedEvent> msg) { return delayedRefresh(); }
        private Task onPalletRemovedFromSale(IEnvelope<PalletRemovedFromSaleEvent> msg) { return delayedRefresh(); }
        private Task onSaleDeleted(IEnvelope<SaleDeletedEvent> msg) { return delayedRefresh(); }
        private Task onSaleShipped(IEnvelope<SaleShippedEvent> msg) { return delayedRefresh(); }

        private async Task delayedRefresh()
        {
            await Task.Delay(100); // we need to pause for a moment, so that the storing can be done and in the database
            // Uses the default fireSelected, so subscribers see PalletSelected with null as the
            // list clears.
            await this.RunQuery(this.lastQuery);
        }

        private void updatePallet(Pallet p)
        {
            // Replaces the pallet at the same index and moves the current item back to the one
            // held before, with selection notifications off; a pallet not in the list is ignored.
            var o = this.pallets.FirstOrDefault(e => e.PalletGuid == p.PalletGuid);
            if (o != null)
            {
                var index = this.pallets.IndexOf(o);
                var current = this.Pallets.CurrentItem;
                this.selectingSwitchedOn = false;
                this.pallets.RemoveAt(index);
                this.pallets.Insert(index, p);
                this.Pallets.MoveCurrentTo(current);
                this.selectingSwitchedOn = true;
            }
        }

        #endregion

        // dispose

        /// <summary>
        /// Implement IDisposable - dispose on finish
        /// </summary>
        public void Dispose()
        {
            // Repeated calls return at once.
            if (this.isDisposed) { return; }
            this.isDisposed = true;
            // unsubscribe
            if (Pallets != null)
            {
                Pallets.CurrentChanged -= this.Pallets_CurrentChanged;
                Pallets.Filter = null;
            }
            // Each subject is completed before disposal so its subscribers receive completion
            // rather than silence.
            this.palletSelectedSubject.OnCompleted();
            this.palletSelectedSubject.Dispose();
            this.palletChosenSubject.OnCompleted();
            this.palletChosenSubject.Dispose();
            this.palletAddedSubject.OnCompleted();
            this.palletAddedSubject.Dispose();
        }

    }
}
