/*
 * Describes one selectable page in a walkthrough. It holds fixed text metadata and a header mode,
 * builds its content control lazily and then caches it, and can run an optional date-driven async
 * load and an optional selection callback. IsSelected raises change notification through the base
 * class's SetProperty, so bound views can follow which page is active.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using Yummy.Types;

namespace ZensaRix.Shell.PageWalkthrough
{
    public sealed class PageWalkthroughPageDefinition : BindableBase
    {
        private readonly Func<UserControl> contentFactory;
        private readonly Func<DateTime, Task> loadAsync;
        private readonly Action onSelected;

        private bool isSelected;
        private UserControl cachedContent;

        public PageWalkthroughPageDefinition(
            string id,
            string title,
            string description,
            string targetKind,
            Func<UserControl> contentFactory,
            PageWalkthroughHeaderMode headerMode = PageWalkthroughHeaderMode.None,
            Func<DateTime, Task> loadAsync = null,
            Action onSelected = null)
        {
            // The text values and the content factory are required and throw ArgumentNullException
            // when null. The header mode, loader and selection callback are optional, and a null
            // loader or callback turns LoadAsync or NotifySelected into a no-op.
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Title = title ?? throw new ArgumentNullException(nameof(title));
            Description = description ?? throw new ArgumentNullException(nameof(description));
            TargetKind = targetKind ?? throw new ArgumentNullException(nameof(targetKind));
            this.contentFactory = contentFactory ?? throw new ArgumentNullException(nameof(contentFactory));
            HeaderMode = headerMode;
            this.loadAsync = loadAsync;
            this.onSelected = onSelected;
        }

        public string Id { get; }
        public string Title { get; }
        public string Description { get; }
        public string TargetKind { get; }
        public PageWalkthroughHeaderMode HeaderMode { get; }
        /// <summary>
        /// Callers can check this before awaiting LoadAsync, because without a loader that call
        /// just returns a finished task.
        /// </summary>
        public bool CanLoad => loadAsync != null;

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        /// <summary>
        /// Stays null until GetOrCreateContent first runs, so it can be read without forcing the
        /// control to be built.
        /// </summary>
        public UserControl CachedContent => cachedContent;

        public UserControl GetOrCreateContent()
        {
            // The factory runs on the first call and later calls return the same instance. If the
            // factory returned null, it runs again on the next call.
            return cachedContent ?? (cachedContent = contentFactory());
        }

        public Task LoadAsync(DateTime workDate)
        {
            // A completed task is returned both when there is no loader and when the loader
            // returns null, so callers can always await the result.
            return loadAsync?.Invoke(workDate) ?? Task.CompletedTask;
        }

        public void NotifySelected()
        {
            // Only runs the callback. IsSelected is not changed here and has to be set separately.
            onSelected?.Invoke();
        }
    }
}
