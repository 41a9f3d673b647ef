/*
 * Keeps a list of setup pages behind a collection view and loads a page asynchronously whenever it
 * becomes the current item or LoadCommand runs. While a load is in progress, isLoading is true and
 * LoadCommand is disabled. On navigation, the first page is selected if none is current, and that
 * selection triggers the first load. Dispose unhooks the selection handler and disposes any pages
 * that implement IDisposable.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Client.UI;

namespace ZensaRix.Setup
{
	public class SetupViewModel : NavigationViewModelBase, IDisposable
	{
		private readonly ObservableCollection<ISetupPage> pages;
		private bool isLoading = false;
		private bool isDisposed = false;

		public SetupViewModel()
		{
			pages = new ObservableCollection<ISetupPage>();
			pages.Add(new ZensaRix.Sales.CustomersViewModel());

			PagesCV = new ListCollectionView(pages);
		}

		public SetupViewModel(IEnumerable<ISetupPage> pages)
		{
			LoadCommand = new DelegateCommand(ExecuteLoad, CanExecuteLoad);

			this.pages = new ObservableCollection<ISetupPage>(pages);
			PagesCV = new ListCollectionView(this.pages);
			// The view starts with no current item, and the handler is attached only after this
			// move, so no load happens until OnNavigatedTo or the user selects a page.
			PagesCV.MoveCurrentToPosition(-1);
			PagesCV.CurrentChanged += PagesCV_CurrentChanged;

			isLoading = false;
		}

		private void PagesCV_CurrentChanged(object sender, EventArgs e)
		{
			var view = PagesCV.CurrentItem as ISetupPage;
			if (view == null) return;
			var title = PagesCV.CurrentItem as INavigationAware;
			Console.WriteLine("changed setup tab to: {0}", title.Title);
			RunQueryOnSingleSheet(view);
		}

		public ObservableCollection<ISetupPage> Pages { get { return pages; } }
		public ListCollectionView PagesCV { get; private set; }

		#region LoadCommand
		public DelegateCommand LoadCommand { get; private set; }

		private async void ExecuteLoad()
		{
			var view = PagesCV.CurrentItem as ISetupPage;
			if (view == null) return;
			var title = PagesCV.CurrentItem as INavigationAware;
			Console.WriteLine("changed setup tab to: {0}", title.Title);
			await RunQueryOnSingleSheet(view);
		}

		private bool CanExecuteLoad()
		{
			return !isLoading;
		}
		#endregion



		public async Task RunQuery()
		{
			isLoading = true; raise();
			isLoading = false; raise();
		}

		public async Task RunQueryOnSingleSheet(ISetupPage sheet)
		{
			// isLoading is set and CanExecute is re-queried before awaiting, so LoadCommand stays
			// disabled for the whole of LoadAsync.
			isLoading = true; raise();
			await sheet.LoadAsync();
			isLoading = false; raise();
		}

		public override void OnNavigatedTo()
		{
			base.OnNavigatedTo();
			// Selection happens only when nothing is current, so returning to this view keeps the
			// chosen page and does not trigger another load.
			if (PagesCV.CurrentItem == null)
				PagesCV.MoveCurrentToFirst();
		}

		void raise()
		{
			LoadCommand.RaiseCanExecuteChanged();
		}

		public void Dispose()
		{
			// Repeated calls return here, so pages are disposed only once.
			if (isDisposed)
			{
				return;
			}

			isDisposed = true;
			if (PagesCV != null)
			{
				PagesCV.CurrentChanged -= PagesCV_CurrentChanged;
			}

			// ToArray takes a snapshot of the disposable pages before any of them is disposed.
			foreach (var page in pages.OfType<IDisposable>().ToArray())
			{
				page.Dispose();
			}
		}

	}
}
