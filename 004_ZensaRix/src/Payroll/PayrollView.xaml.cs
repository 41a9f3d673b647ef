/*
 * Hosts a set of payroll pages that load by date, holds their shared work date, and keeps the
 * selected page loaded for it. Selecting a page in PagesCV tells the page being left, tells the
 * new page, and runs the new page's RunQuery with the work date. Navigating to the host does the
 * same for the current or first page. Changing WorkDate with the day commands does not reload;
 * LoadCommand does. While a page load runs, isLoading disables all three commands. Disposing
 * unhooks the view events and disposes every disposable page.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Client;
using Yummy.Client.UI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace ZensaRix.Payroll
{
    /// <summary>
    /// Interaction logic for PayrollView.xaml
    /// </summary>
    public partial class PayrollView : UserControl
    {
        public PayrollView()
        {
            this.InitializeComponent();
        }
    }
    public class PayrollViewModel : NavigationViewModelBase,
                                    IDisposable
    {
        /// <summary>
        /// The host owns these page view models; Dispose disposes the ones that implement
        /// IDisposable.
        /// </summary>
        private readonly ObservableCollection<INavigationAware> pages;

        /// <summary>
        /// Uses one PayrollOverViewModel as the only page.
        /// </summary>
        public PayrollViewModel()
        {
            var viewModel = new PayrollOverViewModel();

            PreviousDayCommand    = new DelegateCommand(ExecutePreviousDay, CanExecuteLoad);
            NextDayCommand        = new DelegateCommand(ExecuteNextDay,     CanExecuteLoad);
            LoadCommand           = new DelegateCommand(ExecuteLoad,        CanExecuteLoad);

            workDate = DateTime.Today;

            pages = new ObservableCollection<INavigationAware>();

            pages.Add(viewModel);
            PagesCV =       new ListCollectionView(pages);
            PagesCV.CurrentChanged += PagesCV_CurrentChanged;
            PagesCV.CurrentChanging += PagesCV_CurrentChanging;
        }

        /// <summary>
        /// Copies the given pages into a new collection, so later changes to the source sequence
        /// are not seen.
        /// </summary>
        public PayrollViewModel(IEnumerable<INavigationAware> pages)
        {
            PreviousDayCommand    = new DelegateCommand(ExecutePreviousDay, CanExecuteLoad);
            NextDayCommand        = new DelegateCommand(ExecuteNextDay,     CanExecuteLoad);
            LoadCommand           = new DelegateCommand(ExecuteLoad,        CanExecuteLoad);

            workDate = DateTime.Today;

            this.pages =    new ObservableCollection<INavigationAware>(pages);
            PagesCV =       new ListCollectionView(this.pages);
            PagesCV.CurrentChanged += PagesCV_CurrentChanged;
            PagesCV.CurrentChanging += PagesCV_CurrentChanging;

            isLoading =     false;

        }
        private void PagesCV_CurrentChanged(object sender, EventArgs e)
        {
            var sheet = PagesCV.CurrentItem as ILoadByDate;
            var page =  PagesCV.CurrentItem as INavigationAware;
            // The current item is null when no page is current, for example when the page list is
            // empty; no page is told then.
            page?.OnNavigatedTo();
            // Not awaited; RunQueryOnSingleSheet ignores pages that do not implement ILoadByDate.
            _ = RunQueryOnSingleSheet(sheet);
        }

        private void PagesCV_CurrentChanging(object sender, EventArgs e)
        {
            var page = PagesCV.CurrentItem as INavigationAware;
            // Called before the selection moves, so the page being left is told first; there is
            // none while no page is current.
            page?.OnNavigatedFrom();
        }
        /// <summary>
        /// Setting it only notifies bindings; pages load the new date when LoadCommand runs or the
        /// selected page changes.
        /// </summary>
        public DateTime WorkDate
        { 
            get => workDate;
            set
            {
                workDate = value; OnPropertyChanged(nameof(WorkDate) );
            }
        }
        DateTime workDate;

        public ListCollectionView PagesCV { get; private set; }

        #region "commands"  
        public DelegateCommand PreviousDayCommand { get;  private set; }
        public DelegateCommand NextDayCommand     { get;  private set; }
        public DelegateCommand LoadCommand        { get;  private set; }

        void ExecutePreviousDay()
        {
            // Going back has no lower bound.
            DateTime d = workDate.AddDays(-1.0);
            WorkDate = d;
        }

        void ExecuteNextDay()
        {
            // Moving forward stops at today: from yesterday it steps to today, and from today it
            // does nothing.
            if (workDate < DateTime.Today)
            {
                DateTime d = workDate.AddDays(+1.0);
                WorkDate = d;
            }
        }
        /// <summary>
        /// Reloads the current page for the work date.
        /// </summary>
        async void ExecuteLoad()
        {            
            var sheet = PagesCV.CurrentItem as ILoadByDate;
            if (sheet == null) return;
            var page  = PagesCV.CurrentItem as INavigationAware;
            System.Console.WriteLine("changed work tab to: {0}", page.Title );        
            await RunQueryOnSingleSheet(sheet);
        }
        /// <summary>
        /// The three commands share this check, so all of them are disabled while a page loads.
        /// </summary>
        bool CanExecuteLoad()
        {
            return !isLoading;
        }
        #endregion

        bool isLoading;
        public async Task RunQuery()
        {
            isLoading = true;
            raise();
            isLoading = false;
            raise();
        }
        /// <summary>
        /// Only the date part is passed, so a WorkDate with a time of day still maps to that day.
        /// An exception from the page still reaches the awaiting caller after finally re-enables
        /// the commands.
        /// </summary>
        public async Task RunQueryOnSingleSheet(ILoadByDate sheet)
        {
            if (sheet == null) return;
            isLoading = true;
            raise();
            try
            {
                await sheet.RunQuery(workDate.Date);
            }
            finally
            {
                isLoading = false;
                raise();
            }
        }
        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            // Selecting the first page fires CurrentChanged, which loads it for the current date.
            // The collection view already makes the first page current when it is built, so that
            // page gets no CurrentChanged: it is told and loaded here.
            if (PagesCV.CurrentItem == null) PagesCV.MoveCurrentToFirst();
            else PagesCV_CurrentChanged(PagesCV, EventArgs.Empty);
        }
        /// <summary>
        /// Makes the bound buttons query CanExecuteLoad again after isLoading changes.
        /// </summary>
        void raise()
        {
            PreviousDayCommand.RaiseCanExecuteChanged();
            NextDayCommand.RaiseCanExecuteChanged();
            LoadCommand.RaiseCanExecuteChanged();
        }
        #region "Dispose pattern"
        bool isDisposed = false;
        /// <summary>
        /// A second call returns at once. The events are removed first, so later selection changes
        /// do not reach disposed pages; the pages are copied to an array before being disposed.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed) return;
            isDisposed = true;
            if (PagesCV != null)
            {
                PagesCV.CurrentChanged  -= PagesCV_CurrentChanged;
                PagesCV.CurrentChanging -= PagesCV_CurrentChanging;

                
            }
            foreach (var disposable in pages.OfType<IDisposable>().ToArray())
            {
                disposable.Dispose();
            }
        }

        #endregion
    }
}
