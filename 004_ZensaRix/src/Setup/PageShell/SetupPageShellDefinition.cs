using System;
using Yummy.Types;

namespace ZensaRix.Setup.PageShell
{
    /// <summary>
    /// One setup workspace exposed by the shared Setup shell.
    /// The shell owns navigation state; each registered page owns its own data and editor behavior.
    /// </summary>
    public sealed class SetupPageShellDefinition : BindableBase
    {
        private bool isSelected;

        /// <summary>
        /// Throws on a null page. The title falls back to the page's type name when the page does
        /// not expose Title.
        /// </summary>
        public SetupPageShellDefinition(ISetupPage page)
        {
            Page = page ?? throw new ArgumentNullException(nameof(page));

            Title = (page as Yummy.Client.UI.INavigationAware)?.Title
                ?? page.GetType().Name;
        }

        public ISetupPage Page { get; }

        public string Title { get; }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
