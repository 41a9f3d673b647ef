/*
 * Hosts the work screen's pages in a collection view and forwards navigation to whichever page is
 * current. Pages can be given up front or produced later by IWorkPageLoader instances, which start
 * the first time the screen is navigated to and add each page as it finishes. Until that first
 * OnNavigatedTo, changing the current page notifies no page. After it, both OnNavigatedTo and
 * CurrentChanged pass the call on to the current page. Dispose stops later loads from adding pages
 * and disposes the pages that are disposable.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using Yummy.Client.UI;
using Yummy.Employees;
using Yummy.List;
using Yummy.Logging;
using Yummy.Types;
using Yummy.Work;
using ZensaRix.Setup;
using ZensaRix.Work.PunnetIssue;
using ZensaRix.Work.Timesheet;
using ZensaRix.Work.WorkReports;

namespace ZensaRix.Work
{
    /// <summary>
    /// Adapts a name and a page factory delegate to IWorkPageLoader; both are required.
    /// </summary>
    public class WorkPageLoader : IWorkPageLoader
    {
        private readonly string pageName;
        private readonly Func<Task<INavigationAware>> loadPage;

        public WorkPageLoader(string pageName, Func<Task<INavigationAware>> loadPage)
        {
            this.pageName = pageName ?? throw new ArgumentNullException(nameof(pageName));
            this.loadPage = loadPage ?? throw new ArgumentNullException(nameof(loadPage));
        }

        public string PageName => pageName;

        public Task<INavigationAware> LoadAsync()
        {
            // Each call runs the factory again. WorkViewModel calls it once per loader.
            return loadPage();
        }
    }

    public class WorkViewModel : NavigationViewModelBase, IDisposable
    {
        private readonly ZensaRix.Work.Timesheet.TimesheetViewModel timesheetVM;
        private readonly PackingPunnetIssueViewModel packingPunnetIssueVM;
        private readonly CustomPieceworkBatchEditVM customPiecemealVM;
        private readonly ObservableCollection<INavigationAware> pages;
        private readonly IEnumerable<IWorkPageLoader> pageLoaders;
        private readonly ILoggerFacade logger;

        private DateTime workDate;
        private bool isLoading;
        /// <summary>
        /// Set on the first OnNavigatedTo. Until then, changes of the current page do not notify
        /// any page.
        /// </summary>
        private bool hasBegun;
        /// <summary>
        /// Ensures the loaders are started at most once.
        /// </summary>
        private bool hasStartedPageLoaders;
        private bool isDisposed;

        /// <summary>
        /// This constructor builds two fixed pages and has no loaders.
        /// </summary>
        public WorkViewModel()
        {
            timesheetVM = new ZensaRix.Work.Timesheet.TimesheetViewModel();
            packingPunnetIssueVM = new PackingPunnetIssueViewModel();
            workDate = DateTime.Today;

            pages = new ObservableCollection<INavigationAware>();
            pages.Add(timesheetVM);
            pages.Add(packingPunnetIssueVM);
            pageLoaders = Array.Empty<IWorkPageLoader>();
            PagesCV = new ListCollectionView(pages);
            PagesCV.CurrentChanged += PagesCV_CurrentChanged;
        }

        public WorkViewModel(IEnumerable<INavigationAware> pages)
            : this(pages, Enumerable.Empty<IWorkPageLoader>(), null)
        {
        }

        public WorkViewModel(IEnumerable<INavigationAware> pages, IEnumerable<IWorkPageLoader> pageLoaders, ILoggerFacade logger)
        {
            workDate = DateTime.Today;

            this.pages = new ObservableCollection<INavigationAware>(pages);
            // Copied to an array, so later changes to the caller's sequence have no effect. Null
            // gives no loaders.
            this.pageLoaders = pageLoaders?.ToArray() ?? Array.Empty<IWorkPageLoader>();
            this.logger = logger;
            PagesCV = new ListCollectionView(this.pages);
            PagesCV.CurrentChanged += PagesCV_CurrentChanged;

            isLoading = false;
            hasBegun = false;
        }

        private void PagesCV_CurrentChanged(object sender, EventArgs e)
        {
            var nav = PagesCV.CurrentItem as INavigationAware;

            // Before the first navigation, the view can change its current item without telling
            // any page.
            if (hasBegun)
            {
                nav?.OnNavigatedTo();
            }
        }

        public ObservableCollection<INavigationAware> Pages => pages;
        public ListCollectionView PagesCV { get; private set; }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            var currentTab = PagesCV.CurrentItem as INavigationAware;

            if (!hasBegun)
            {
                // Set before MoveCurrentToFirst, because that move raises CurrentChanged, and the
                // handler forwards OnNavigatedTo only once hasBegun is true. Without this order,
                // the first page would never be notified.
                hasBegun = true;
                if (currentTab == null)
                {
                    PagesCV.MoveCurrentToFirst();
                }
                else
                {
                    currentTab.OnNavigatedTo();
                }
            }
            else if (currentTab != null)
            {
                currentTab.OnNavigatedTo();
            }

            // Runs on every navigation, but only the first call starts the loaders.
            StartPageLoaders();
        }

        private void StartPageLoaders()
        {
            if (hasStartedPageLoaders || isDisposed)
            {
                return;
            }

            hasStartedPageLoaders = true;

            foreach (var loader in pageLoaders)
            {
                // Not awaited, so the loaders run concurrently. Pages are appended in the order
                // the loaders finish, not the order of pageLoaders.
                _ = LoadPageAsync(loader);
            }
        }

        private async Task LoadPageAsync(IWorkPageLoader loader)
        {
            try
            {
                var page = await loader.LoadAsync();

                // A null page is dropped, and so is a page that arrives after Dispose.
                if (page == null || isDisposed)
                {
                    return;
                }

                pages.Add(page);

                // When the screen has no current page yet, the first page to arrive becomes
                // current. Through CurrentChanged, that also calls its OnNavigatedTo.
                if (PagesCV.CurrentItem == null)
                {
                    PagesCV.MoveCurrentTo(page);
                }

                logger?.LogInfo("FMS work screen: loaded dynamic page {0}", loader.PageName);
            }
            catch (Exception ex)
            {
                // A failing loader is only logged, and nothing is recorded when there is no
                // logger. The other loaders and the screen carry on.
                logger?.LogInfo("FMS work screen: dynamic page {0} failed to load: {1}", loader.PageName, ex);
            }
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            // Set first, so a second Dispose returns early and any loader still running discards
            // its page.
            isDisposed = true;

            if (PagesCV != null)
            {
                PagesCV.CurrentChanged -= PagesCV_CurrentChanged;
            }

            // ToArray takes a snapshot of the pages before they are disposed.
            foreach (var disposable in pages.OfType<IDisposable>().ToArray())
            {
                disposable.Dispose();
            }
        }
    }
}
