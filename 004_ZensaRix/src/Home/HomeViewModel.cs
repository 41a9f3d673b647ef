/*
 * Backs the home page and decides whether the news panel is shown. The choice persists in local
 * config under HideNewsKey: hiding stores the current time and showing clears it. On construction
 * the stored time is compared with lastNewsItemDate. A dismissal therefore hides news only until a
 * news item dated later than that dismissal is posted. ShowNewsCommand shows the panel for "1" and
 * hides it for anything else.
 */
using System;
using System.Windows;
using Prism.Commands;
using Yummy.App;
using Yummy.Client.UI;

namespace ZensaRix.Home
{
    public class HomeViewModel : NavigationViewModelBase
    {
        const string HideNewsKey = "HideNewsKey";
        readonly FarmAppSettings farmApp;
        readonly IAppConfig localConfig;
        readonly Blazor.FmsBlazorHostState blazorHostState;
        readonly DateTime lastNewsItemDate = new DateTime(2022, 5, 8); //set this when you post a news item
        bool showNews;

        public HomeViewModel()
        {
            // Sets the field rather than the property, so no config write is attempted.
            // localConfig is null on this path.
            this.showNews = true;
        }

        public HomeViewModel(
            FarmAppSettings farmApp,
            IAppConfig localConfig,
            Blazor.FmsBlazorHostState blazorHostState)
        {
            this.farmApp = farmApp;
            this.localConfig = localConfig;
            this.blazorHostState = blazorHostState;

            this.ShowNewsCommand = new DelegateCommand<string>(ExecuteShowNews);

            // Assigning the field directly means reading the saved state does not immediately
            // write it back.
            this.showNews = !isNewsHidden();
        }

        /// <summary>
        /// Each read returns a fresh NewsViewModel built with its parameterless constructor.
        /// </summary>
        public NewsViewModel News { get { return new NewsViewModel(); } }

        /// <summary>
        /// Reads as false when no host state was supplied.
        /// </summary>
        public bool IsBlazorDashboardEnabled => blazorHostState?.IsDashboardEnabled ?? false;

        public bool ShowNews
        {
            get
            {
                return showNews;
            }
            set
            {
                this.showNews = value;

                RaisePropertyChanged("ShowNews");

                // The value is inverted because storeNewsVisibility takes a hidden flag, so
                // ShowNews = false stores a timestamp.
                storeNewsVisibility(!value);
            }
        }

        public DelegateCommand<string> ShowNewsCommand { get; private set; }

        private void ExecuteShowNews(string arg)
        {
            // Only the exact string "1" shows news; null or any other argument hides it.
            if (arg == "1")
            {
                this.ShowNews = true;
            }
            else
            {
                this.ShowNews = false;
            }
        }

        private bool isNewsHidden()
        {
            var savedDateTime = localConfig.GetDateTime(HideNewsKey);

            if (savedDateTime.HasValue == true)
            {
                // The comparison is strict, so a dismissal saved after lastNewsItemDate keeps news
                // hidden. One saved on or before that date lets news show again.
                if (savedDateTime.Value > lastNewsItemDate)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        private void storeNewsVisibility(bool hidden) //note that this is inverted, sorry, eh
        {
            if (hidden == true)
            {
                //store the date for future comparison with lastNewsItemDate
                localConfig.Set(HideNewsKey, DateTime.Now);
            }
            else
            {
                // Clears the stored date; isNewsHidden treats a missing value as not hidden.
                localConfig.Set(HideNewsKey, null);
            }
        }
    }
}
