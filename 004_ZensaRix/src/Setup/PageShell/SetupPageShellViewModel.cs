/*
 * Drives the Setup shell: each injected ISetupPage is wrapped in a SetupPageShellDefinition, one
 * of them is selected, and that page is loaded through its own LoadAsync. Selection comes from
 * SelectPageCommand or, on first navigation, falls to the first page; it flags the chosen
 * definition, notifies the current content and title, then loads. The isLoading flag blocks a
 * second select or load until the current load ends, and RaiseCommandState re-queries both
 * commands before and after each load. Dispose disposes every page that implements IDisposable,
 * once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Yummy.Client.UI;

namespace ZensaRix.Setup.PageShell
{
    public sealed class SetupPageShellViewModel : NavigationViewModelBase, IDisposable
    {
        private readonly ObservableCollection<SetupPageShellDefinition> pages;
        private SetupPageShellDefinition selectedPage;
        private bool isLoading;
        private bool isDisposed;
        private string statusMessage;

        public SetupPageShellViewModel(System.Collections.Generic.IEnumerable<ISetupPage> setupPages)
        {
            if (setupPages == null)
            {
                throw new ArgumentNullException(nameof(setupPages));
            }

            Title = "Setup";

            // Definitions are built once here in the order the pages arrive, so the first page
            // supplied becomes the default; a null page makes the definition constructor throw.
            pages = new ObservableCollection<SetupPageShellDefinition>(
                setupPages.Select(page => new SetupPageShellDefinition(page)));

            SelectPageCommand = new DelegateCommand<SetupPageShellDefinition>(
                ExecuteSelectPage,
                CanSelectPage);

            LoadCommand = new DelegateCommand(ExecuteLoad, CanLoad);
        }

        public ObservableCollection<SetupPageShellDefinition> Pages => pages;

        public ISetupPage CurrentPageContent => selectedPage?.Page;

        public string CurrentPageTitle => selectedPage?.Title ?? "No Setup page selected";

        public string StatusMessage
        {
            get => statusMessage;
            private set
            {
                if (SetProperty(ref statusMessage, value))
                {
                    RaisePropertyChanged(nameof(HasStatusMessage));
                }
            }
        }

        public bool HasStatusMessage => !string.IsNullOrWhiteSpace(StatusMessage);

        public DelegateCommand<SetupPageShellDefinition> SelectPageCommand { get; }

        public DelegateCommand LoadCommand { get; }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();

            // Only the first navigation picks a page; later returns keep the previous selection.
            // With no pages nothing is selected and the title reads "No Setup page selected".
            if (selectedPage == null && pages.Count > 0)
            {
                ExecuteSelectPage(pages[0]);
            }
        }

        /// <summary>
        /// Ignored while a load runs, so the selection cannot change under a load that is still
        /// running. Load failures are caught inside LoadSelectedPageAsync, so this async void
        /// handler does not rethrow them.
        /// </summary>
        private async void ExecuteSelectPage(SetupPageShellDefinition page)
        {
            if (page == null || isLoading)
            {
                return;
            }

            foreach (var availablePage in pages)
            {
                // Reference comparison leaves exactly one definition flagged, the one passed in.
                availablePage.IsSelected = ReferenceEquals(availablePage, page);
            }

            selectedPage = page;
            StatusMessage = null;

            // Both properties are computed from selectedPage and have no setter that raises, so
            // they are notified here.
            RaisePropertyChanged(nameof(CurrentPageContent));
            RaisePropertyChanged(nameof(CurrentPageTitle));

            await LoadSelectedPageAsync();
        }

        private async void ExecuteLoad()
        {
            await LoadSelectedPageAsync();
        }

        private bool CanSelectPage(SetupPageShellDefinition page)
        {
            return page != null && !isLoading;
        }

        private bool CanLoad()
        {
            return selectedPage != null && !isLoading;
        }

        private async Task LoadSelectedPageAsync()
        {
            // Repeats the isLoading check because ExecuteLoad reaches this method without passing
            // through CanLoad.
            if (selectedPage?.Page == null || isLoading)
            {
                return;
            }

            isLoading = true;
            StatusMessage = $"Loading {selectedPage.Title}...";
            // Raised before the await so the bound buttons turn disabled for the whole load.
            RaiseCommandState();

            try
            {
                await selectedPage.Page.LoadAsync();
                StatusMessage = null;
            }
            catch (Exception ex)
            {
                // The error text stays in StatusMessage until the next select or load clears or
                // replaces it.
                StatusMessage = $"Could not load {selectedPage.Title}: {ex.Message}";
            }
            finally
            {
                isLoading = false;
                RaiseCommandState();
            }
        }

        private void RaiseCommandState()
        {
            SelectPageCommand.RaiseCanExecuteChanged();
            LoadCommand.RaiseCanExecuteChanged();
        }

        public void Dispose()
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;

            // ToArray takes a snapshot of the pages first; pages that are not IDisposable are
            // skipped.
            foreach (var disposable in pages.Select(definition => definition.Page).OfType<IDisposable>().ToArray())
            {
                disposable.Dispose();
            }
        }
    }
}
