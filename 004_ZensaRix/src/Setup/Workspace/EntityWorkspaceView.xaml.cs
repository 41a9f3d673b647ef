/*
 * Declares the bindable surface of a reusable workspace control for entity setup screens. Every
 * CLR property wraps a dependency property registered on this type, so values can come from
 * bindings, styles or markup. The control takes an item list with its template and selection,
 * content for overview, editor, module and loading states, commands for new and back, a message, a
 * loading flag and a mode. Defaults are Overview for Mode, "Items" for ListTitle and true for
 * ShowNewButton; the other properties start null, or false for IsLoading.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ZensaRix.Setup.Workspace;

namespace ZensaRix.Setup.Workspace
{
    public partial class EntityWorkspaceView : UserControl
    {
        /// <summary>
        /// Default Overview, so a workspace with no Mode binding starts in overview mode;
        /// EntityWorkspaceMode values such as those EntityWorkspaceState sets can be bound here.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register(
                nameof(Mode),
                typeof(EntityWorkspaceMode),
                typeof(EntityWorkspaceView),
                new PropertyMetadata(EntityWorkspaceMode.Overview));

        /// <summary>
        /// Default "Items" is used until a caller sets a title.
        /// </summary>
        public static readonly DependencyProperty ListTitleProperty =
            DependencyProperty.Register(
                nameof(ListTitle),
                typeof(string),
                typeof(EntityWorkspaceView),
                new PropertyMetadata("Items"));

        /// <summary>
        /// Typed as non-generic IEnumerable, so any collection, including a ListCollectionView, can
        /// be bound; default is null.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                nameof(ItemsSource),
                typeof(IEnumerable),
                typeof(EntityWorkspaceView));

        /// <summary>
        /// BindsTwoWayByDefault lets a plain binding push the user's selection back to the source
        /// property without stating Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(
                nameof(SelectedItem),
                typeof(object),
                typeof(EntityWorkspaceView),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// No metadata is given, so the template defaults to null.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(
                nameof(ItemTemplate),
                typeof(DataTemplate),
                typeof(EntityWorkspaceView));

        /// <summary>
        /// Content slots are typed object, so each can take a UI element or a data object; all four
        /// default to null.
        /// </summary>
        public static readonly DependencyProperty OverviewContentProperty =
            DependencyProperty.Register(
                nameof(OverviewContent),
                typeof(object),
                typeof(EntityWorkspaceView));

        public static readonly DependencyProperty EditorContentProperty =
            DependencyProperty.Register(
                nameof(EditorContent),
                typeof(object),
                typeof(EntityWorkspaceView));

        public static readonly DependencyProperty ModuleContentProperty =
            DependencyProperty.Register(
                nameof(ModuleContent),
                typeof(object),
                typeof(EntityWorkspaceView));

        public static readonly DependencyProperty LoadingContentProperty =
            DependencyProperty.Register(
                nameof(LoadingContent),
                typeof(object),
                typeof(EntityWorkspaceView));

        public static readonly DependencyProperty NewCommandProperty =
            DependencyProperty.Register(
                nameof(NewCommand),
                typeof(ICommand),
                typeof(EntityWorkspaceView));
        /// <summary>
        /// Default true, so the new button is shown unless a caller turns it off.
        /// </summary>
        public static readonly DependencyProperty ShowNewButtonProperty =
            DependencyProperty.Register(
                nameof(ShowNewButton),
                typeof(bool),
                typeof(EntityWorkspaceView),
                new PropertyMetadata(true));
        /// <summary>
        /// Default null, like NewCommand, until a command is bound.
        /// </summary>
        public static readonly DependencyProperty BackCommandProperty =
            DependencyProperty.Register(
                nameof(BackCommand),
                typeof(ICommand),
                typeof(EntityWorkspaceView));

        /// <summary>
        /// Message defaults to null and IsLoading to false.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register(
                nameof(Message),
                typeof(string),
                typeof(EntityWorkspaceView));

        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register(
                nameof(IsLoading),
                typeof(bool),
                typeof(EntityWorkspaceView));

        public EntityWorkspaceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF bindings and markup set dependency properties directly and skip these CLR setters,
        /// so the wrappers must only call GetValue and SetValue, with no extra logic.
        /// </summary>
        public EntityWorkspaceMode Mode
        {
            get => (EntityWorkspaceMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public string ListTitle
        {
            get => (string)GetValue(ListTitleProperty);
            set => SetValue(ListTitleProperty, value);
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Returned as object without a cast, since any item type may be selected.
        /// </summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object OverviewContent
        {
            get => GetValue(OverviewContentProperty);
            set => SetValue(OverviewContentProperty, value);
        }

        public object EditorContent
        {
            get => GetValue(EditorContentProperty);
            set => SetValue(EditorContentProperty, value);
        }

        public object ModuleContent
        {
            get => GetValue(ModuleContentProperty);
            set => SetValue(ModuleContentProperty, value);
        }

        public object LoadingContent
        {
            get => GetValue(LoadingContentProperty);
            set => SetValue(LoadingContentProperty, value);
        }

        public ICommand NewCommand
        {
            get => (ICommand)GetValue(NewCommandProperty);
            set => SetValue(NewCommandProperty, value);
        }
        public bool ShowNewButton
        {
            get => (bool)GetValue(ShowNewButtonProperty);
            set => SetValue(ShowNewButtonProperty, value);
        }
        public ICommand BackCommand
        {
            get => (ICommand)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public bool IsLoading
        {
            get => (bool)GetValue(IsLoadingProperty);
            set => SetValue(IsLoadingProperty, value);
        }
    }
}
