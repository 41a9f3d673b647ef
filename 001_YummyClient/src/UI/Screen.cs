/*
 * Holds the fixed metadata for one screen (order, code, category, title, icon and permission) plus
 * a selection flag that raises property change for bindings. The view model is created only when
 * ScreenViewModel is first read, through the Lazy supplied by the caller, and that same instance
 * is returned on later reads.
 */
using System;
using System.ComponentModel;
using Yummy.Types;

namespace Yummy.Client.UI
{
    /// <summary>
    /// Record class for screens
    /// The nav aware (ihaveviewmodel) is lazyed for memory efficiency
    /// </summary>
    public class Screen : BindableBase, IScreen
    {
        private readonly int order;
        private readonly string code;
        private readonly string category;
        private readonly string title;
        private readonly string iconId;
        private readonly string permission;

        private bool isSelected;
        private readonly Lazy<INavigationAware> lazyScreenViewModel;

        public Screen(int order, string code, string category, string title, string iconId, string permission, Lazy<INavigationAware> lazyScreenViewModel)
        {
            this.order = order;
            this.code = code;
            this.category = category;
            this.title = title;
            this.iconId = iconId;
            this.permission = permission;
            // A null Lazy fails here at construction, not later on the first ScreenViewModel
            // access.
            this.lazyScreenViewModel = lazyScreenViewModel ?? throw new ArgumentNullException(nameof(lazyScreenViewModel));
        }

        public int Order => order;

        public string Code => code;

        public string Category => category;

        public string Title => title;

        public string IconId => iconId;

        public string Permission => permission;

        /// <summary>
        /// This is the lazyed viewmodel, creating one time on the first call
        /// </summary>
        public INavigationAware ScreenViewModel => lazyScreenViewModel.Value;
        public bool IsSelected
        {
            get => isSelected;
            // Raises the notification on every set, even when the same value is assigned again.
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }
}
