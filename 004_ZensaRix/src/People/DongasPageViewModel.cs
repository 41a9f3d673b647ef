/*
 * Hosts three donga pages, occupancy, management and overview, and forwards navigation between
 * them. Changing SelectedPage calls OnNavigatedFrom on the old page and then OnNavigatedTo on the
 * new one. Both constructors build the pages and select the occupancy page first. The host's own
 * navigation and load hooks do nothing.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Yummy.App;
using Yummy.Client.UI;
using Yummy.Employees;
using Yummy.Logging;
using Yummy.Types;

namespace ZensaRix.People
{
	public class DongasPageViewModel : NavigationViewModelBase, IPeoplePage
	{

		public ObservableCollection<INavigationAware> PagesVM { get => pagesVM; set { pagesVM = value; OnPropertyChanged(nameof(PagesVM)); } }

		private INavigationAware selectedPage;

		public INavigationAware SelectedPage
		{
			get
			{
				return selectedPage;
			}
			set
			{
				// The outgoing page is notified before the field changes, and the incoming one
				// only after the change is announced.
				if (selectedPage != null)
				{
					selectedPage.OnNavigatedFrom();
				}
				selectedPage = value;
				OnPropertyChanged(nameof(SelectedPage));
				if (selectedPage != null)
				{
					selectedPage.OnNavigatedTo();
				}
			}
		}

		ObservableCollection<INavigationAware> pagesVM = new ObservableCollection<INavigationAware>();
		public DongasPageViewModel()
        {
			var op = new DongasOccupancyViewModel();
			var manag = new DongasManagementViewModel();
			var overview = new DongasOverviewViewModel();
			SelectedPage = op;

			PagesVM.Add(op);
			PagesVM.Add(manag);
			PagesVM.Add(overview);
        }
		public DongasPageViewModel(
			IMessageStream messageStream,
			IEmployeeQuery employeeQuery,
			IDongasQuery dongasQuery,
			ILoggerFacade logger,
			IAppConfig localUserConfig,
			FarmAppSettings farmApp)
        {
			var op = new DongasOccupancyViewModel(messageStream, employeeQuery, dongasQuery);
			var manag = new DongasManagementViewModel(messageStream, dongasQuery, employeeQuery);
			var overview = new DongasOverviewViewModel(employeeQuery, dongasQuery, logger, localUserConfig, farmApp);
			// Selecting before adding runs the occupancy page's OnNavigatedTo during construction,
			// which starts its employee load before the page is in PagesVM.
			SelectedPage = op;

			PagesVM.Add(op);
			PagesVM.Add(manag);
			PagesVM.Add(overview);
		}

        public string Title => "Dongas";

        public async Task LoadAsync()
		{
		}

		public void OnDataChanged(Type t)
		{
		}

		public void OnNavigatedFrom()
		{
		}

		public void OnNavigatedTo()
		{
		}
	}
}
