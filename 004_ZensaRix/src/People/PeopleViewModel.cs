/*
 * Drives a tabbed set of people pages through a ListCollectionView whose current item is the
 * selected page. Each time the selection settles, the new page is opened: a sync-aware page first
 * sends an IfDirty refresh request over the message stream, and then the page's LoadAsync runs.
 * The load command does the same for the current page but always sends a Force request in the
 * People scope. Both paths share one semaphore, so only one sync-and-load runs at a time, and each
 * checks again after waiting that its page is still current. People-scope refresh status messages
 * from the stream become the freshness text, and IsLoading enables or disables the load command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using Prism.Commands;
using Yummy.Client.UI;
using Yummy.Types;
using ZensaRix.App;

namespace ZensaRix.People
{
    public class PeopleViewModel : NavigationViewModelBase, IDisposable
    {
        /// <summary>
        /// Lets one open-or-load sequence run at a time; a queued call whose page is no longer
        /// current when it gets in returns without loading.
        /// </summary>
        private readonly SemaphoreSlim pageLoadGate = new SemaphoreSlim(1, 1);
        private readonly ObservableCollection<IPeoplePage> pages;
        private readonly IMessageStream messageStream;
        private bool isLoading = false;
        private bool isDisposed = false;

        private string refreshMessage;
        private string freshnessMessage;
        private bool hasFreshnessMessage;
        /// <summary>
        /// Builds an empty view with no message stream; LoadCommand is not created here and no
        /// current-item handlers are attached.
        /// </summary>
        public PeopleViewModel()
        {
            pages = new();
            PagesCV = new(pages);
        }

        public PeopleViewModel(IEnumerable<IPeoplePage> pages)
            : this(pages, null) { }

        /// <summary>
        /// messageStream may be null; then no sync requests are sent, pages load directly and no
        /// refresh status messages arrive.
        /// </summary>
        public PeopleViewModel(IEnumerable<IPeoplePage> pages, IMessageStream? messageStream)
        {
            this.messageStream = messageStream;
            this.LoadCommand = new DelegateCommand(ExecuteLoad, CanExecuteLoad);
            // The given sequence is copied into a new collection, so later changes to the source
            // don't show in Pages.
            this.pages = new(pages);
            this.PagesCV = new(this.pages);
            // CurrentChanging fires before the move, so the old page gets OnNavigatedFrom while it
            // is still CurrentItem; CurrentChanged then opens the new one.
            this.PagesCV.CurrentChanged += PagesCV_CurrentChanged;
            this.PagesCV.CurrentChanging += PagesCV_CurrentChanging;
            this.messageStream?.Subscribe<LocalDataRefreshStatusMessage>(HandleRefreshStatusMessage);
            this.isLoading = false;
        }
        private void PagesCV_CurrentChanging(object? sender, EventArgs e)
        {
            (this.PagesCV.CurrentItem as IPeoplePage)?.OnNavigatedFrom();
        }
        private void PagesCV_CurrentChanged(object? sender, EventArgs e)
        {
            if (this.PagesCV.CurrentItem is not IPeoplePage page)
                return;
            Console.WriteLine("changed people tab to: {0}",
                page.Title);
            OnPropertyChanged(nameof(CurrentPageTitle));
            // The open is not awaited, so the handler returns at once while the sync and load run
            // behind the gate.
            _ = this.OpenSheetAsync(page);
        }
        public ObservableCollection<IPeoplePage> Pages => pages;
        public ListCollectionView PagesCV { get; private set; }

        /// <summary>
        /// Null when no page is selected.
        /// </summary>
        public string CurrentPageTitle => (this.PagesCV?.CurrentItem as IPeoplePage)?.Title;

        public string RefreshMessage
        {
            get => refreshMessage;
            private set
            {
                if (refreshMessage == value)
                    return;
                refreshMessage = value;
                OnPropertyChanged(nameof(RefreshMessage));
            }
        }
        public string FreshnessMessage
        {
            get => freshnessMessage;
            private set
            {
                if (freshnessMessage == value)
                    return;
                freshnessMessage = value;
                // Keeps HasFreshnessMessage in step with the text: null, empty or whitespace text
                // makes it false.
                HasFreshnessMessage = !string.IsNullOrWhiteSpace(value);
                OnPropertyChanged(nameof(FreshnessMessage));
            }
        }
        public bool HasFreshnessMessage
        {
            get => hasFreshnessMessage;
            private set
            {
                if (hasFreshnessMessage == value)
                    return;
                hasFreshnessMessage = value;
                OnPropertyChanged(nameof(HasFreshnessMessage));
            }
        }
        public bool IsLoading
        {
            get => isLoading;
            private set
            {
                if (isLoading == value)
                    return;
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        public DelegateCommand LoadCommand { get; private set; }
        /// <summary>
        /// Captures the current page before waiting on the gate, so a tab switch during the wait
        /// drops this load at the reference check. With a stream, a failed sync result shows its
        /// message and skips LoadAsync, but the finally block still clears IsLoading and releases
        /// the gate.
        /// </summary>
        private async void ExecuteLoad()
        {
            if (PagesCV.CurrentItem is not IPeoplePage page)
                return;
            Console.WriteLine("refreshing people tab: {0}",
                page.Title);

            await pageLoadGate.WaitAsync();
            try
            {
                if (!ReferenceEquals(page, PagesCV.CurrentItem))
                    return;

                IsLoading = true;
                // Re-queries CanExecuteLoad so the command shows as disabled while loading.
                raise();

                if (messageStream is not null)
                {
                    RefreshMessage = "Syncing...";
                    var syncResult = await messageStream.SendAsync(
                        new LocalDataRefreshRequest(
                            Guid.NewGuid(),
                            LocalDataRefreshScope.People,
                            LocalDataRefreshMode.Force,
                            page.Title
                        ));
                    if (!syncResult.Success)
                    {
                        RefreshMessage = syncResult.Message;
                        return;
                    }
                }

                RefreshMessage = "Refreshing...";
                await page.LoadAsync();
                // A null message clears the status line after a successful load.
                RefreshMessage = null;
            }
            finally
            {
                IsLoading = false;
                raise();
                // The gate is released last, after IsLoading is cleared and the command
                // re-queried.
                pageLoadGate.Release();
            }
        }

        /// <summary>
        /// Reads the field, and LoadCommand rechecks it only when raise() calls
        /// RaiseCanExecuteChanged.
        /// </summary>
        private bool CanExecuteLoad() => !isLoading;
        public async Task RunQuery()
        {
            try
            {
                IsLoading = true;
                raise();

            }
            finally
            {
                IsLoading = false;
                raise();
            }
        }
        /// <summary>
        /// Loads the given sheet without the gate, any sync request or the current-page check; it
        /// only toggles IsLoading around LoadAsync.
        /// </summary>
        public async Task RunQueryOnSingleSheet(IPeoplePage sheet)
        {
            try
            {
                IsLoading = true;
                raise();

                await sheet.LoadAsync();
            }
            finally
            {
                IsLoading = false;
                raise();
            }
        }
        /// <summary>
        /// Only ISyncAwarePeoplePage pages send a request, using the page's own RefreshScope and
        /// IfDirty mode rather than the People scope and Force mode of ExecuteLoad; other pages go
        /// straight to LoadAsync.
        /// </summary>
        private async Task OpenSheetAsync(IPeoplePage sheet)
        {
            await pageLoadGate.WaitAsync();
            try
            {
                // Fast tab switches can queue several opens on the gate, and only the one whose
                // sheet is still current goes on to load.
                if (!ReferenceEquals(sheet, PagesCV.CurrentItem))
                    return;

                IsLoading = true;
                raise();

                if (sheet is ISyncAwarePeoplePage syncAware && messageStream is not null)
                {
                    RefreshMessage = "Checking updates...";
                    var syncResult = await messageStream.SendAsync(
                        new LocalDataRefreshRequest(
                            Guid.NewGuid(),
                            syncAware.RefreshScope,
                            LocalDataRefreshMode.IfDirty,
                            sheet.Title
                        ));
                    if (!syncResult.Success)
                    {
                        RefreshMessage = syncResult.Message;
                        return;
                    }
                }

                RefreshMessage = "Refreshing...";
                await sheet.LoadAsync();
                RefreshMessage = null;
            }
            finally
            {
                IsLoading = false;
                raise();
                pageLoadGate.Release();
            }
        }
        /// <summary>
        /// Messages for other scopes are ignored. A dirty status shows its text as is, and a clean
        /// status with RefreshedAt gets the local short time appended, e.g. "Updated" becomes
        /// "Updated 14:05" under a 24-hour culture.
        /// </summary>
        private Task HandleRefreshStatusMessage(IEnvelope<LocalDataRefreshStatusMessage> envelope)
        {
            var message = envelope.TBody;
            if (message.Scope != LocalDataRefreshScope.People)
                return Task.CompletedTask;

            FreshnessMessage = message.IsDirty
                ? message.Message
                : message.RefreshedAt.HasValue
                    ? $"{message.Message} {message.RefreshedAt.Value.LocalDateTime:t}"
                    : message.Message;
            return Task.CompletedTask;
        }
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // With nothing selected, moving to the first page raises CurrentChanged, which opens
            // that page. Otherwise the already-current page is reopened directly, because no
            // selection event would fire.
            if (PagesCV.CurrentItem is null) { PagesCV.MoveCurrentToFirst(); }
            else if (this.PagesCV.CurrentItem is IPeoplePage page)
                _ = this.OpenSheetAsync(page);
            OnPropertyChanged(nameof(CurrentPageTitle));
        }
        public override void OnNavigatedFrom()
        {
            base.OnNavigatedFrom();

            // Every page is told, not only the current one.
            foreach (var page in this.pages)
                page.OnNavigatedFrom();
        }



        /// <summary>
        /// Makes LoadCommand re-query CanExecuteLoad after IsLoading changes.
        /// </summary>
        private void raise()
        {
            this.LoadCommand.RaiseCanExecuteChanged();
        }

        public void Dispose()
        {
            if (isDisposed)
                return;

            isDisposed = true;
            if (PagesCV is not null)
            {
                PagesCV.CurrentChanged -= PagesCV_CurrentChanged;
                PagesCV.CurrentChanging -= PagesCV_CurrentChanging;
            }
            // ToArray takes a snapshot of the disposable pages before any of them is disposed.
            foreach (var page in pages.OfType<IDisposable>().ToArray())
                page.Dispose();
            pageLoadGate.Dispose();
        }
    }
}
