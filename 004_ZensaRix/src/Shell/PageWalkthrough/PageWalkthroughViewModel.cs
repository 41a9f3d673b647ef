/*
 * Drives a walkthrough screen that lists six fixed page definitions, shows the selected one's
 * content below a shared header, and keeps a short log of navigation events. Each definition
 * supplies a content factory, a header mode, an optional load delegate and a callback run on
 * selection. Selecting a page updates selection flags, content and title properties, then
 * re-evaluates the header. The header mode decides whether the Load and work-date controls show,
 * and command enablement depends on it and on whether a load is running. Dispose releases page
 * content that is disposable.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using Prism.Commands;
using ZensaRix.Blazor;
using ZensaRix.People;
using ZensaRix.Shell.Home;
using Yummy.Client.UI;

namespace ZensaRix.Shell.PageWalkthrough
{
    public sealed class PageWalkthroughViewModel : NavigationViewModelBase, IDisposable
    {
        /// <summary>
        /// May be null; the Blazor page callbacks use ?. and skip the refresh request in that case.
        /// </summary>
        private readonly FmsBlazorHostState blazorHostState;
        private readonly ObservableCollection<PageWalkthroughPageDefinition> pages;
        private readonly ObservableCollection<string> navigationEvents;
        /// <summary>
        /// Null only until the constructor selects the first page. The title, description, target
        /// and header properties all read through it.
        /// </summary>
        private PageWalkthroughPageDefinition? selectedPage;
        private UserControl? currentPageContent;
        private DateTime workDate = DateTime.Today;
        private string? headerStatus;
        /// <summary>
        /// True while a load runs; CanChangeDay and CanLoad both return false then, which disables
        /// every header command.
        /// </summary>
        private bool isLoading;
        private bool isDisposed;

        public PageWalkthroughViewModel(FmsBlazorHostState blazorHostState)
        {
            this.blazorHostState = blazorHostState;
            Title = "Page Lab";
            pages = new ObservableCollection<PageWalkthroughPageDefinition>();
            navigationEvents = new ObservableCollection<string>();
            // The commands must exist before ExecuteSelectPage runs below, because it calls
            // RaiseHeaderState, which raises CanExecuteChanged on each command. Both collections
            // must also exist before AddEvent is used.
            SelectPageCommand = new DelegateCommand<PageWalkthroughPageDefinition>(ExecuteSelectPage);
            PreviousDayCommand = new DelegateCommand(ExecutePreviousDay, CanChangeDay);
            NextDayCommand = new DelegateCommand(ExecuteNextDay, CanChangeDay);
            LoadCommand = new DelegateCommand(ExecuteLoad, CanLoad);

            // Only the Setup and Performance samples pass a load delegate and a header mode that
            // shows Load; the other four pass PageWalkthroughHeaderMode.None and null.
            pages.Add(new PageWalkthroughPageDefinition(
                "walkthrough-overview",
                "Overview",
                "Shell-owned title and page chips with a simple WPF body.",
                "WPF",
                CreateOverviewPage,
                PageWalkthroughHeaderMode.None,
                null,
                () => AddEvent("Overview opened inside the shell body.")));
            pages.Add(new PageWalkthroughPageDefinition(
                "walkthrough-setup",
                "Setup sample",
                "A page that asks the shared header for one explicit Load action.",
                "WPF",
                CreateHeaderTestPage,
                PageWalkthroughHeaderMode.Load,
                SimulateSetupLoadAsync,
                () => AddEvent("Setup sample opened; shell Load control is ready.")));
            pages.Add(new PageWalkthroughPageDefinition(
                "walkthrough-performance",
                "Performance sample",
                "A page that asks the shared header for a work date and explicit Load action.",
                "WPF",
                CreateHeaderTestPage,
                PageWalkthroughHeaderMode.WorkDateAndLoad,
                SimulatePerformanceLoadAsync,
                () => AddEvent("Performance sample opened; shell work-date controls are ready.")));
            pages.Add(new PageWalkthroughPageDefinition(
                "walkthrough-groups",
                "Groups",
                "Existing NorraRel.Farm People Groups hosted below the shell header.",
                "Blazor",
                () => new GroupsPageView(),
                PageWalkthroughHeaderMode.None,
                null,
                () =>
                {
                    // Groups and Employment send the same refresh request when selected.
                    blazorHostState?.RequestPeopleGroupsRefresh();
                    AddEvent("Requested People Groups refresh after selecting the Blazor page.");
                }));
            pages.Add(new PageWalkthroughPageDefinition(
                "walkthrough-employment",
                "Employment",
                "Existing NorraRel.Farm Employment workspace hosted below the shell header.",
                "Blazor",
                () => new EmploymentPageView(),
                PageWalkthroughHeaderMode.None,
                null,
                () =>
                {
                    blazorHostState?.RequestPeopleGroupsRefresh();
                    AddEvent("Requested People workspace refresh after selecting the Employment page.");
                }));
            pages.Add(new PageWalkthroughPageDefinition(
                "walkthrough-notes",
                "Notes",
                "Navigation log and page metadata for the walkthrough spike.",
                "WPF",
                CreateNotesPage,
                PageWalkthroughHeaderMode.None,
                null,
                () => AddEvent("Notes opened to inspect shell-level page metadata.")));

            // Selecting the first page here gives CurrentPageContent a value at construction and
            // seeds the log with the selection entry and the Overview callback's entry.
            ExecuteSelectPage(pages[0]);
        }

        public ObservableCollection<PageWalkthroughPageDefinition> Pages => pages;

        public ObservableCollection<string> NavigationEvents => navigationEvents;

        public UserControl? CurrentPageContent
        {
            get => currentPageContent;
            private set
            {
                // Reselecting a page that yields the same control raises no change notification.
                if (ReferenceEquals(currentPageContent, value)) return;
                currentPageContent = value;
                RaisePropertyChanged(nameof(CurrentPageContent));
            }
        }

        public string CurrentPageTitle => selectedPage?.Title ?? "No page selected";

        public string CurrentPageDescription => selectedPage?.Description ?? "Select a page to explore the walkthrough.";

        public string CurrentPageTarget => selectedPage?.TargetKind ?? "Unknown";

        /// <summary>
        /// False when no page is selected, because the null-conditional yields null, which matches
        /// neither mode.
        /// </summary>
        public bool ShowsLoad => selectedPage?.HeaderMode is PageWalkthroughHeaderMode.Load or PageWalkthroughHeaderMode.WorkDateAndLoad;

        public bool ShowsWorkDate => selectedPage?.HeaderMode == PageWalkthroughHeaderMode.WorkDateAndLoad;

        public DateTime WorkDate
        {
            get => workDate;
            set
            {
                // SetProperty returns true only when the date actually changes, and only then are
                // header properties and command states re-evaluated.
                if (SetProperty(ref workDate, value))
                    RaiseHeaderState();
            }
        }

        /// <summary>
        /// Read on each access, so the upper limit moves forward when the day changes.
        /// </summary>
        public DateTime LatestWorkDate => DateTime.Today;

        public string? HeaderStatus
        {
            get => headerStatus;
            private set => SetProperty(ref headerStatus, value);
        }

        /// <summary>
        /// The newest entry is at index 0 because AddEvent inserts at the front.
        /// </summary>
        public string EventSummary => navigationEvents.Count == 0
            ? "Select pages to record shell navigation events."
            : navigationEvents[0];

        public DelegateCommand<PageWalkthroughPageDefinition> SelectPageCommand { get; }

        public DelegateCommand PreviousDayCommand { get; }

        public DelegateCommand NextDayCommand { get; }

        public DelegateCommand LoadCommand { get; }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            AddEvent("Walkthrough screen shown in the FMS shell.");
            // Re-runs the current page's selection callback on every return to the screen, so the
            // Groups page, for example, requests another refresh.
            selectedPage?.NotifySelected();
        }

        public override void OnNavigatedFrom()
        {
            AddEvent("Walkthrough screen hidden.");
            base.OnNavigatedFrom();
        }

        private void ExecuteSelectPage(PageWalkthroughPageDefinition? page)
        {
            if (page == null) return;
            // Afterwards exactly one definition in the collection has IsSelected true. Matching is
            // by reference.
            foreach (var candidate in pages) candidate.IsSelected = ReferenceEquals(candidate, page);
            // Must be set before the notifications and RaiseHeaderState, since the derived
            // properties and CanExecute checks read it.
            selectedPage = page;
            CurrentPageContent = page.GetOrCreateContent();
            // Clears any status left over from a previous page's load.
            HeaderStatus = null;
            RaisePropertyChanged(nameof(CurrentPageTitle));
            RaisePropertyChanged(nameof(CurrentPageDescription));
            RaisePropertyChanged(nameof(CurrentPageTarget));
            RaiseHeaderState();
            AddEvent($"Selected {page.Title} ({page.TargetKind}).");
            // The page's own callback runs after the generic selection entry is logged, so its own
            // line appears above that entry.
            page.NotifySelected();
        }

        private UserControl CreateOverviewPage() => new PageWalkthroughOverviewView
        {
            DataContext = this
        };

        private UserControl CreateNotesPage() => new PageWalkthroughNotesView
        {
            DataContext = this
        };

        private UserControl CreateHeaderTestPage() => new PageWalkthroughHeaderTestView
        {
            DataContext = this
        };

        private void ExecutePreviousDay()
        {
            // No lower bound applies; only the forward step is capped.
            WorkDate = WorkDate.AddDays(-1);
        }

        private void ExecuteNextDay()
        {
            // CanChangeDay ignores the date, so Next stays enabled on today's date, and this guard
            // keeps the work date from passing today. Example: WorkDate today gives no change,
            // while yesterday moves to today.
            if (WorkDate.Date >= LatestWorkDate) return;
            WorkDate = WorkDate.AddDays(1);
        }

        private bool CanChangeDay() => !isLoading && ShowsWorkDate;

        /// <summary>
        /// Runs only when a page with a load is selected. Every exception from the load is caught
        /// below and shown in HeaderStatus.
        /// </summary>
        private async void ExecuteLoad()
        {
            if (selectedPage == null || !selectedPage.CanLoad) return;
            // Setting the flag and raising header state before the await disables Previous, Next
            // and Load during the load. The finally block re-enables them even after a failure.
            isLoading = true;
            HeaderStatus = "Loading sample...";
            RaiseHeaderState();
            try
            {
                // Only the date part is passed, so a WorkDate that carries a time still loads for
                // that calendar day.
                await selectedPage.LoadAsync(WorkDate.Date);
                HeaderStatus = "Sample load complete.";
            }
            catch (Exception ex)
            {
                HeaderStatus = "Sample load failed: " + ex.Message;
            }
            finally
            {
                isLoading = false;
                RaiseHeaderState();
            }
        }

        /// <summary>
        /// Returns an already completed task, so ExecuteLoad's await continues at once and the
        /// status goes straight from loading to complete.
        /// </summary>
        private Task SimulateSetupLoadAsync(DateTime ignored)
        {
            AddEvent("Setup sample Load dispatched by the shell header.");
            return Task.CompletedTask;
        }

        private Task SimulatePerformanceLoadAsync(DateTime selectedWorkDate)
        {
            AddEvent($"Performance sample Load dispatched for {selectedWorkDate:ddd, d MMM yyyy}.");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Requires a selected page whose definition reports CanLoad, with no load in progress.
        /// </summary>
        private bool CanLoad() => !isLoading && selectedPage?.CanLoad == true;

        /// <summary>
        /// Needed whenever selectedPage, isLoading or the work date changes, so the visibility
        /// bindings and command enablement stay in step.
        /// </summary>
        private void RaiseHeaderState()
        {
            RaisePropertyChanged(nameof(ShowsLoad));
            RaisePropertyChanged(nameof(ShowsWorkDate));
            PreviousDayCommand.RaiseCanExecuteChanged();
            NextDayCommand.RaiseCanExecuteChanged();
            LoadCommand.RaiseCanExecuteChanged();
        }

        private void AddEvent(string message)
        {
            if (string.IsNullOrWhiteSpace(message)) return;
            // Entries get an HH:mm:ss prefix and are kept newest first, at most 12; for example, a
            // 13th entry pushes the oldest off the end.
            navigationEvents.Insert(0, $"{DateTime.Now:HH:mm:ss} {message}");
            while (navigationEvents.Count > 12)
                navigationEvents.RemoveAt(navigationEvents.Count - 1);
            RaisePropertyChanged(nameof(EventSummary));
        }

        public void Dispose()
        {
            // A second call returns here. Only page content that implements IDisposable is
            // released, and the collections are left as they are.
            if (isDisposed) return;
            isDisposed = true;
            foreach (var page in pages)
                if (page.CachedContent is IDisposable disposable)
                    disposable.Dispose();
        }
    }
}
