/*
 * Home screen view model holding the injected widgets and a CompanyStatus text that both
 * constructors set to empty. Each navigation to the page raises a change notification for
 * CompanyStatus so bound views re-read it.
 */
using System.Collections.Generic;
using Yummy.Client.UI;

namespace ZensaRix.Shell.Home
{
    public class HomeViewModel : NavigationViewModelBase
    {
        private readonly IEnumerable<IHomeWidget> widgets;

        // Design-time constructor
        public HomeViewModel()
        {
            widgets = new List<IHomeWidget>();
            CompanyStatus = "";
        }

        // DI constructor
        public HomeViewModel(IEnumerable<IHomeWidget> widgets)
        {
            this.widgets = widgets;
            CompanyStatus = "";
        }

        public string CompanyStatus { get; private set; }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
            OnPropertyChanged("CompanyStatus");
        }
    }
}
