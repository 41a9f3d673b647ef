/*
 * Holds a navigation group type and two visual-tree helpers. ScreenCategory pairs a category name
 * with its screens and an IsExpanded flag that starts true. MainViewModel builds these groups from
 * its screens. VisualTools walks upward from an element, either along the TemplatedParent chain to
 * the first element of a given type, or along VisualTreeHelper parents to the first element with a
 * given Name.
 */
using Prism.Commands;
using System.Collections.Generic;
using System.Printing;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZensaRix.Shell.UICore;
using Yummy.Client;
using Yummy.Client.App;
using Yummy.Client.EventStore;
using Yummy.Client.UI;
using Yummy.Logging;
using Yummy.Sync;
using Yummy.Types;
using System.Net.Security;


namespace ZensaRix.Shell
{
    public class ScreenCategory : BindableBase
    {
        private bool isExpanded = true;

        public ScreenCategory(string categoryName, IEnumerable<IScreen> screens)
        {
            this.CategoryName = categoryName;
            this.Screens = screens;
        }

        public string CategoryName { get; private set; }

        public IEnumerable<IScreen> Screens { get; private set; }

        public bool IsExpanded
        {
            get => this.isExpanded;
            // Raises on every set, even when the value does not change.
            set { this.isExpanded = value; this.OnPropertyChanged(nameof(IsExpanded)); }
        }
    }
}

namespace ZensaRix.Shell.UICore
{
    public static class VisualTools
    {
        /// <summary>
        /// Starts at the element's templated parent, not the element itself. Returns null when no
        /// templated ancestor is a T, or when a link in the chain is not a FrameworkElement.
        /// </summary>
        public static T FindTemplatedParent<T>(FrameworkElement element)
            where T : FrameworkElement
        {
            var parent = element.TemplatedParent as FrameworkElement;
            while (parent != null)
            {
                T result = parent as T;
                if (result != null)
                    return result;

                parent = parent.TemplatedParent as FrameworkElement;
            }

            return null;
        }

        /// <summary>
        /// Skips the element itself and gives up after 1000 parents, returning null. Parents that
        /// are not FrameworkElements are never matched, but the walk still climbs past them.
        /// </summary>
        public static FrameworkElement FindAncestor(FrameworkElement element, string name)
        {
            var parent = VisualTreeHelper.GetParent(element);
            FrameworkElement fe = parent as FrameworkElement;
            int n = 0;

            while (parent != null)
            {
                n++;
                if (n > 1000)
                    return null;

                if (fe != null && fe.Name == name)
                    return fe;

                parent = VisualTreeHelper.GetParent(parent);
                fe = parent as FrameworkElement;
            }

            return null;
        }
    }
}
