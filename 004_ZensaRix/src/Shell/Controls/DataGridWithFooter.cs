/*
 * A DataGrid that feeds a DataGridColumnFootersPresenter in its template. It holds the footer
 * specifications and brushes that the template can use, and it binds its HorizontalScrollOffset90
 * property to the template ScrollViewer's ContentHorizontalOffset. It forwards offset, ItemsSource
 * and Items changes to the presenter, which registers itself through ColumnFootersPresenter when
 * its own template is applied; until then, every forward is dropped.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Media;

namespace ZensaRix.Shell.Controls
{
  public class DataGridWithFooter : DataGrid
  {
    public static readonly DependencyProperty FooterSpecificationsProperty;
    public static readonly DependencyProperty HorizontalScrollOffset90Property;
    public static readonly DependencyProperty FooterBorderBrushProperty;
    public static readonly DependencyProperty FooterBorderThicknessProperty;
    public static readonly DependencyProperty FooterBackBrushProperty;

    protected ScrollViewer scrollViewer;
    protected DataGridColumnFootersPresenter columnFootersPresenter;


    /// <summary>
    /// Listens to Items rather than ItemsSource, so row adds, removes and other collection changes
    /// of the view also refresh the footers. A new list is set per instance so grids don't share
    /// one specifications list.
    /// </summary>
    public DataGridWithFooter() : base()
    {
      ((INotifyCollectionChanged)Items).CollectionChanged += OnItemsCollectionChanged2;
      FooterSpecifications = new List<FooterSpecification>();
    }

    static DataGridWithFooter()
        {
            FooterSpecificationsProperty = DependencyProperty.Register(
                "FooterSpecifications",
                typeof(IEnumerable),
                typeof(DataGridWithFooter),
                new FrameworkPropertyMetadata((PropertyChangedCallback)null));
            // The change callback is what turns scrolling into footer re-arrangement; the value
            // comes only from the binding made in GetHorizontalOffset.
            HorizontalScrollOffset90Property = DependencyProperty.Register(
                "HorizontalScrollOffset90",
                typeof(double),
                typeof(DataGridWithFooter),
                new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnNotifyHorizontalOffset2PropertyChanged)));
            FooterBorderBrushProperty = DependencyProperty.Register(
                "FooterBorderBrush",
                typeof(Brush),
                typeof(DataGridWithFooter),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 0, 0, 0))));
            FooterBorderThicknessProperty = DependencyProperty.Register(
                "FooterBorderThickness",
                typeof(Thickness),
                typeof(DataGridWithFooter),
                new FrameworkPropertyMetadata(new Thickness(0,1,0,1)));
            FooterBackBrushProperty = DependencyProperty.Register(
                "FooterBackBrush",
                typeof(Brush),
                typeof(DataGridWithFooter),
                new FrameworkPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 230, 230, 230))));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridWithFooter), new FrameworkPropertyMetadata(typeof(DataGridWithFooter)));
        }

        // Property: FooterSpecifications
        public IEnumerable FooterSpecifications
    {
      get { return (IEnumerable) GetValue(FooterSpecificationsProperty); }
      set { SetValue(FooterSpecificationsProperty, value); }
    }

    // Property: FooterBorderBrush
    public Brush FooterBorderBrush
    {
      get { return (Brush) GetValue(FooterBorderBrushProperty); }
      set { SetValue(FooterBorderBrushProperty, value); }
    }

        // Property: FooterBorderThickness
        public Thickness FooterBorderThickness
        {
            get { return (Thickness)GetValue(FooterBorderThicknessProperty); }
            set { SetValue(FooterBorderThicknessProperty, value); }
        }

        // Property: FooterBackBrush
        public Brush FooterBackBrush
        {
            get { return (Brush)GetValue(FooterBackBrushProperty); }
            set { SetValue(FooterBackBrushProperty, value); }
        }

        // Property: HorizontalScrollOffset90
        private static void OnNotifyHorizontalOffset2PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGridWithFooter dataGrid = (DataGridWithFooter)d;
            dataGrid.NotifyPropertyChanged2(d, "HorizontalScrollOffset90", e);
        }

        /// <summary>
        /// Uses the null-conditional call because the presenter may not have applied its template
        /// yet.
        /// </summary>
        internal void NotifyPropertyChanged2(
            DependencyObject d,
            string propertyName,
            DependencyPropertyChangedEventArgs e)
        {
            ColumnFootersPresenter?.NotifyPropertyChanged(d, propertyName, e);
        }

        /// <summary>
        /// Read-only wrapper; the value is set by the binding to the ScrollViewer and is never
        /// assigned directly.
        /// </summary>
        public double HorizontalScrollOffset90
        {
            get { return (double)GetValue(HorizontalScrollOffset90Property); }
        }

        // Methods
        public double GetHorizontalOffset()
        {
            // The binding is made once, on the first call. The template must contain a
            // ScrollViewer named DG_ScrollViewer, because the return line reads from it.
            if (scrollViewer == null)
            {
                scrollViewer = GetTemplateChild("DG_ScrollViewer") as ScrollViewer;
                var b = new Binding("ContentHorizontalOffset");
                b.Source = scrollViewer;
                SetBinding(HorizontalScrollOffset90Property, b);
            }

            return scrollViewer.ContentHorizontalOffset;

        }

        // Property: ColumnFootersPresenter
        public DataGridColumnFootersPresenter ColumnFootersPresenter
        {
            get { return columnFootersPresenter; }
            set { columnFootersPresenter = value; }
        }

        /// <summary>
        /// Passes DataGrid.ItemsSourceProperty, the field that the presenter compares e.Property
        /// against, so the presenter takes its ItemsSource branch and recomputes widths and
        /// contents.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            NotifyPropertyChanged2(this, "ItemsSource", new DependencyPropertyChangedEventArgs(DataGrid.ItemsSourceProperty, oldValue, newValue));
        }

        /// <summary>
        /// Fires for every change to the grid's Items, so each edit of the row collection
        /// recomputes all footer aggregates.
        /// </summary>
        private void OnItemsCollectionChanged2(object? sender, NotifyCollectionChangedEventArgs e)
        {
          ColumnFootersPresenter?.NotifyPropertyChanged("ItemsCollectionChanged");
        }
  }
}
