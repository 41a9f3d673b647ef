/*
 * Shows a footer row under a DataGrid in which each column's cell can hold a sum or an average of
 * that column's numeric values. When the presenter's template is applied, it finds its
 * DataGridWithFooter through the templated-parent chain. It builds a
 * DataGridColumnFooterCollection pairing each column with a FooterSpecification by index, and sets
 * that as its ItemsSource. The grid then pushes scroll, ItemsSource and item-collection changes to
 * the presenter. The presenter copies column widths onto the footers, shifts the row by the
 * horizontal scroll offset, and fills each footer's TextBlock by reading item properties through
 * reflection.
 */
using System.Windows.Controls;
using System.Windows;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZensaRix.Shell.Controls
{
  /// <summary>
  /// Aggregate and display format for one column's footer. The defaults are no aggregate and an
  /// empty format, so a bare instance leaves the footer text alone.
  /// </summary>
  public class FooterSpecification
  {
    public FooterSpecification()
    {
      Aggregate = FooterAggregate.None;
      Format = "";
    }

    public FooterAggregate Aggregate { get; set; }
    public string Format { get; set; }
  }

  /// <summary>
  /// One footer cell, tied to one grid column and its specification. It is a Button whose content
  /// is the TextBlock that setFooterContents writes into.
  /// </summary>
  public class DataGridColumnFooter : Button
  {
    public static readonly DependencyProperty SeparatorBrushProperty;
    public static readonly DependencyProperty SeparatorVisibilityProperty;

    DataGridColumn _column;
    DataGridColumnFootersPresenter _parentPresenter;
    FooterSpecification _spec;

    static DataGridColumnFooter()
    {
      SeparatorBrushProperty = DependencyProperty.Register("SeparatorBrush", typeof(Brush), typeof(DataGridColumnFooter),
        new FrameworkPropertyMetadata(null));
      SeparatorVisibilityProperty = DependencyProperty.Register("SeparatorVisibility", typeof(Visibility), typeof(DataGridColumnFooter),
        new FrameworkPropertyMetadata(Visibility.Visible));
      // Points the default style key at this type, so a theme style keyed to DataGridColumnFooter
      // applies instead of Button's.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridColumnFooter), new FrameworkPropertyMetadata(typeof(DataGridColumnFooter)));
    }

    /// <summary>
    /// Takes the column's ActualWidth at the moment of the call, which can be 0 before the grid's
    /// first layout. The presenter's setFooterWidths copies the width again later.
    /// </summary>
    public void setColumn(DataGridColumn column, FooterSpecification spec)
    {
      _column = column;
      _spec = spec;
      this.Width = column.ActualWidth;
    }

    public DataGridColumn Column
    {
      get { return _column; }
    }

    public FooterSpecification FooterSpecification
    {
      get { return _spec; }
    }

    public Brush SeparatorBrush
    {
      get { return (Brush)GetValue(SeparatorBrushProperty); }
      set { SetValue(SeparatorBrushProperty, value); }
    }

    public Visibility SeparatorVisibility
    {
      get { return (Visibility)GetValue(SeparatorVisibilityProperty); }
      set { SetValue(SeparatorVisibilityProperty, value); }
    }

    /// <summary>
    /// Drops only the column reference and keeps the specification. After this, ColumnWidth reports
    /// Auto and ColumnActualWidth falls back to the footer's own ActualWidth.
    /// </summary>
    internal void ClearFooter()
    {
      _column = null;
    }

    // Overrides
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

    }

    private DataGridLength ColumnWidth
    {
      get
      {
        if (Column == null)
          return DataGridLength.Auto;

        return Column.Width;
      }
    }

    private double ColumnActualWidth
    {
      get
      {
        if (Column == null)
          return ActualWidth;

        return Column.ActualWidth;
      }
    }

    private static void OnNotifyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      DataGridColumnFooter footer = (DataGridColumnFooter)d;
      footer.NotifyPropertyChanged(d, e);
    }

    internal void NotifyPropertyChanged(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      DataGridColumn column = d as DataGridColumn;
      if (column != null && (column != Column)) // Ignore the notification if the column has been replaced.
        return;
    }

    /// <summary>
    /// Re-arranges the footer and repaints its content element. InvalidateFooters calls this for
    /// every footer.
    /// </summary>
    public void Invalidate()
    {
      InvalidateArrange();
      var cont = Content as UIElement;
      if (cont != null) cont.InvalidateVisual();
    }

  }
}

namespace ZensaRix.Shell.Controls
{
  /// <summary>
  /// Functionality for the DataGridColumnFooterCollection
  /// </summary>
  internal class DataGridColumnFooterCollection : IEnumerable, INotifyCollectionChanged, IDisposable
  {

    /// <summary>
    /// Fail-fast enumerator over the footers. It listens to the column collection, and any column
    /// change after it is created makes MoveNext, Reset and Current throw InvalidOperationException
    /// for the rest of its life.
    /// </summary>
    private class ColumnFooterCollectionEnumerator : IEnumerator, IDisposable
    {
      int _current;
      bool _columnsChanged;
      ObservableCollection<DataGridColumn> _columns;
      ObservableCollection<DataGridColumnFooter> _footers;

      public ColumnFooterCollectionEnumerator(ObservableCollection<DataGridColumn> columns, ObservableCollection<DataGridColumnFooter> footers)
      {
        if (columns != null)
        {
          _columns = columns;
          _columns.CollectionChanged += new NotifyCollectionChangedEventHandler(OnColumnsChanged);
        }
        _footers = footers;
        _current = -1;
      }

      /// <summary>
      /// Throws before the first MoveNext, after the last one has returned false, and once the
      /// columns have changed. It indexes _footers but checks the position against the column
      /// count.
      /// </summary>
      public object Current
      {
        get
        {
          if (IsValid)
          {
            return _footers[_current];
          }
          else
          {
            throw new InvalidOperationException();
          }
        }
      }

      public bool MoveNext()
      {
        if (HasChanged)
        {
          throw new InvalidOperationException();
        }

        // Bounded by both the column and footer counts; footers pair with columns in the same order.
        if (_columns != null && (_current < Math.Min(_columns.Count, _footers.Count) - 1))
        {
          _current++;
          return true;
        }
        return false;
      }

      public void Reset()
      {
        if (HasChanged)
        {
          throw new InvalidOperationException();
        }

        _current = -1;
      }

      /// <summary>
      /// foreach calls Dispose on this enumerator when the loop ends, which removes the handler
      /// added in the constructor. An enumerator that is never disposed keeps its subscription, and
      /// the column collection keeps a reference to it.
      /// </summary>
      public void Dispose()
      {
        GC.SuppressFinalize(this);
        if (_columns != null)
        {
          _columns.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnColumnsChanged);
        }
      }

      private bool HasChanged
      {
        get
        {
          return _columnsChanged;
        }
      }

      private bool IsValid
      {
        get
        {
          return _columns != null && _current >= 0 && _current < _columns.Count && !HasChanged;
        }
      }

      private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
        // The flag is never cleared, so the only way to enumerate again is to call GetEnumerator
        // for a new enumerator.
        _columnsChanged = true;
      }
    }

    /// <summary>
    /// Builds one footer per column, in column order, and pairs column i with specs[i]. With 3
    /// columns and 2 specs, the third footer gets a null specification and setFooterContents never
    /// writes its text. The footer list is filled only here.
    /// </summary>
    public DataGridColumnFooterCollection(ObservableCollection<DataGridColumn> columns, IList<FooterSpecification> specs)
    {
      _columns = columns;
      _footers = new ObservableCollection<DataGridColumnFooter>();

      int specCount = specs.Count();
      for (int i = 0; i < _columns.Count; i++)
      {
        DataGridColumn column = _columns[i];
        FooterSpecification spec = (i < specCount) ? specs[i] : null;
        _footers.Add(makeFooter(column, spec));
      }

      if (_columns != null)
      {
        _columns.CollectionChanged += new NotifyCollectionChangedEventHandler(OnColumnsChanged);
      }
    }

    /// <summary>
    /// New footer with a right-aligned TextBlock as content. Stretch alignment lets the TextBlock
    /// fill the footer's width, so right-aligned numbers line up with the column's right edge.
    /// </summary>
    private static DataGridColumnFooter makeFooter(DataGridColumn column, FooterSpecification spec)
    {
      DataGridColumnFooter f = new DataGridColumnFooter();
      f.setColumn(column, spec);

      var cont = new TextBlock();
      cont.TextAlignment = TextAlignment.Right;
      cont.Margin = new Thickness(0, 1, 2, 1);
      f.Content = cont;
      f.HorizontalContentAlignment = HorizontalAlignment.Stretch;
      return f;
    }

    public DataGridColumn ColumnFromIndex(int index)
    {
      if (index >= 0 && index < _columns.Count)
      {
        return _columns[index];
      }
      return null;
    }

    /// <summary>
    /// Raises a Replace whose items are the property's new and old values, not footers, at the
    /// column's index. The index is -1 if the column isn't in the collection.
    /// </summary>
    internal void NotifyHeaderPropertyChanged(DataGridColumn column, DependencyPropertyChangedEventArgs e)
    {
      NotifyCollectionChangedEventArgs args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, e.NewValue, e.OldValue, _columns.IndexOf(column));
      FireCollectionChanged(args);
    }
    #region INotifyCollectionChanged members

    public event NotifyCollectionChangedEventHandler CollectionChanged;



    #endregion

    #region IDisposable members

    public void Dispose()
    {
      GC.SuppressFinalize(this);
      if (_columns != null)
      {
        _columns.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnColumnsChanged);
      }
    }

    #endregion IDisposable members

    #region IEnumerable members

    public IEnumerator GetEnumerator()
    {
      return new ColumnFooterCollectionEnumerator(_columns, _footers);
    }

    #endregion IEnumerable members
     
    #region Private methods


    /// <summary>
    /// Turns a column-collection change into the same kind of change over the matching footers,
    /// with the same indices, so the ItemsControl updates its footer containers in step with the
    /// columns.
    /// </summary>
    private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      NotifyCollectionChangedEventArgs args;
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
          args = new NotifyCollectionChangedEventArgs(e.Action, FootersFromColumns(e.NewItems, _footers), e.NewStartingIndex);
          break;

        case NotifyCollectionChangedAction.Remove:
          args = new NotifyCollectionChangedEventArgs(e.Action, FootersFromColumns(e.OldItems, _footers), e.OldStartingIndex);
          break;

        case NotifyCollectionChangedAction.Move:
          // A move carries the same items before and after, so only OldItems is mapped, with the
          // new index first and the old index second.
          args = new NotifyCollectionChangedEventArgs(e.Action, FootersFromColumns(e.OldItems, _footers), e.NewStartingIndex, e.OldStartingIndex);
          break;

        case NotifyCollectionChangedAction.Replace:
          args = new NotifyCollectionChangedEventArgs(e.Action, FootersFromColumns(e.NewItems, _footers), FootersFromColumns(e.OldItems, _footers), e.OldStartingIndex);
          break;

        // Reset and any other action become a plain Reset, which has no items and makes listeners
        // re-read the whole collection.
        default:
          args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
          break;
      }

      FireCollectionChanged(args);
    }

    private void FireCollectionChanged(NotifyCollectionChangedEventArgs args)
    {
      if (CollectionChanged != null)
      {
        CollectionChanged(this, args);
      }
    }

    /// <summary>
    /// Maps each changed column to the footer whose Column is that same instance, matched by
    /// reference. The result is null where the item isn't a DataGridColumn or no footer has that
    /// column.
    /// </summary>
    private static object[] FootersFromColumns(IList columns, IEnumerable<DataGridColumnFooter> allfooters)
    {
      object[] footers = new object[columns.Count];
      for (int i = 0; i < columns.Count; i++)
      {
        DataGridColumn column = columns[i] as DataGridColumn;
        if (column != null)
        {
          footers[i] = allfooters.FirstOrDefault(footer => footer.Column == column);
        }
        else
        {
          footers[i] = null;
        }
      }
      return footers;
    }

    #endregion Private methods

    public void InvalidateFooters()
    {
      foreach(var footer in _footers)
      {
        footer.Invalidate();
      }
    }

    #region Private data

    ObservableCollection<DataGridColumn> _columns;
    ObservableCollection<DataGridColumnFooter> _footers;

    #endregion Private data
  }


}

namespace ZensaRix.Shell.Controls
{
  /// <summary>
  /// Presenter of footers for columns of a DataGrid control.
  /// </summary>
  [TemplatePart(Name = "PART_FillerColumnFooter", Type = typeof(DataGridColumnFooter))]
  public class DataGridColumnFootersPresenter : ItemsControl
  {
    private const string ElementFillerColumnFooter = "PART_FillerColumnFooter";

    private DataGridWithFooter _parentDataGrid;
    private Panel _internalItemsHost;

    #region Constructors

    /// <summary>
    /// Footers are display-only, so the presenter is made non-focusable; keyboard focus skips it.
    /// </summary>
    static DataGridColumnFootersPresenter()
    {
      Type ownerType = typeof(DataGridColumnFootersPresenter);
      DefaultStyleKeyProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(ownerType));
      UIElement.FocusableProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(false));
    }

    #endregion Constructors

    #region Public methods

    /// <summary>
    /// Runs each time the template is applied and builds a fresh footer collection from the grid's
    /// current Columns and FooterSpecifications. Cast throws InvalidCastException if any
    /// specification entry isn't a FooterSpecification.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Create footer collection if we have a datagrid as the parent
      DataGridWithFooter dataGrid = ParentDataGrid;
      if (dataGrid != null)
      {
        this.ItemsSource = new DataGridColumnFooterCollection(dataGrid.Columns, dataGrid.FooterSpecifications.Cast<FooterSpecification>().ToList());

        // The presenter is registered before the offset binding is made. This way the change
        // callback that the binding sets off can already reach the presenter through the grid's
        // ColumnFootersPresenter.
        dataGrid.ColumnFootersPresenter = this;
        dataGrid.GetHorizontalOffset(); // set scrollViewer, if not already set
      } else
      {
        this.ItemsSource = null;
      }
    }

    /// <summary>
    /// Measures the items with unlimited width so every footer keeps its full column width instead
    /// of being squeezed. It then reports no more than the available width, e.g. 650 measured
    /// against 400 available returns 400.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
      Size availSize = availableSize;
      availSize.Width = double.PositiveInfinity;

      Size returnValue = base.MeasureOverride(availSize);

      returnValue.Width = Math.Min(availableSize.Width, returnValue.Width);

      return returnValue;
    }

    /// <summary>
    /// Moves the first visual child left by the grid's horizontal scroll offset and widens it by
    /// the same amount, so the footers scroll with the columns. With finalSize width 400 and offset
    /// 120, the child is arranged at X = -120 with width 520.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
      var child = VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as UIElement : null;
      if (child != null)
      {
        var FooterRect = new Rect(finalSize);

        DataGridWithFooter dataGrid = ParentDataGrid;
        if (dataGrid != null)
        {
          FooterRect.X = -dataGrid.HorizontalScrollOffset90;
          FooterRect.Width = finalSize.Width + dataGrid.HorizontalScrollOffset90;
        }

        child.Arrange(FooterRect);
      }

      return finalSize;
    }

    #endregion Public methods

    #region Internal methods

    /// <summary>
    /// An ItemsSource change refreshes both widths and aggregate texts. A scroll-offset change only
    /// refreshes widths, because the values are unchanged, and re-arranges so ArrangeOverride
    /// applies the new offset.
    /// </summary>
    public void NotifyPropertyChanged(
      DependencyObject d,
      string propertyName,
      DependencyPropertyChangedEventArgs e)
    {
      if (e.Property == ItemsSourceProperty) // user changed the ItemsSource
      {
        setFooterWidths();
        setFooterContents();
        InvalidateArrange();
      } else if (propertyName == "HorizontalScrollOffset90")
      {
        setFooterWidths();
        InvalidateArrange();
      }
    }

    /// <summary>
    /// Called when the grid's Items collection changes, so added, removed or edited rows recompute
    /// every footer's aggregate.
    /// </summary>
    public void NotifyPropertyChanged(string propertyName)
    {
      if (propertyName == "ItemsCollectionChanged")
      {
        setFooterWidths();
        setFooterContents();
      }
    }

    #endregion Internal methods

    #region Protected methods

    private DataGridColumnFooterCollection FooterCollection
    {
      get
      {
        return this.ItemsSource as DataGridColumnFooterCollection;
      }
    }

    #endregion Protected methods

    #region Private properties

    /// <summary>
    /// The parent grid is cached once it is found. A null result is not cached, so the lookup runs
    /// again on the next access.
    /// </summary>
    internal DataGridWithFooter ParentDataGrid
    {
      get
      {
        if (_parentDataGrid == null)
        {
          _parentDataGrid = DataGridColumnFootersPresenter.FindParent<DataGridWithFooter>(this);
        }
        return _parentDataGrid;
      }
    }

    /// <summary>
    /// Walks TemplatedParent links, not the visual or logical tree, so it finds the grid only when
    /// this presenter sits inside the grid's template. It returns the nearest ancestor of type T,
    /// or null.
    /// </summary>
    public static T FindParent<T>(FrameworkElement element) where T : FrameworkElement
    {
      FrameworkElement parent = element.TemplatedParent as FrameworkElement;
      while (parent != null)
      {
        T correctlyTyped = parent as T;
        if (correctlyTyped != null)
        {
          return correctlyTyped;
        }

        parent = parent.TemplatedParent as FrameworkElement;
      }
      return null;
    }

    #endregion Private properties

    #region Private methods


    /// <summary>
    /// Copies each column's current ActualWidth onto its footer. Enumerating FooterCollection uses
    /// the fail-fast enumerator, so this loop throws if the columns change while it runs.
    /// </summary>
    private void setFooterWidths()
    {
      foreach (DataGridColumnFooter footer in FooterCollection)
      {
        footer.Width = footer.Column.ActualWidth;
      }
    }

    /// <summary>
    /// Only works when the grid's ItemsSource is an IEnumerable of a reference type, through
    /// covariance. Any other source, or an empty one, blanks every footer.
    /// </summary>
    private void setFooterContents()
    {
      IEnumerable<object> itemsSource = ParentDataGrid.ItemsSource as IEnumerable<object>;

      // empty
      if(itemsSource == null || itemsSource.Count() == 0)
      {
        foreach (DataGridColumnFooter footer in FooterCollection)
        {
          TextBlock tbContent = footer.Content as TextBlock;
          if (tbContent != null) tbContent.Text = "";
        }
        return;
      }

      // not empty
      var pis = itemsSource.First().GetType().GetProperties();

      // Properties are taken from the runtime type of the first item alone, so every item is read
      // through that type's PropertyInfo objects.
      foreach (DataGridColumnFooter footer in FooterCollection)
      {
        TextBlock tbContent = footer.Content as TextBlock;
        // Binds a footer to an item property whose name is the column's SortMemberPath, so a
        // column with no SortMemberPath, or a dotted path, finds no property and its text is left
        // as it was.
        PropertyInfo pi = pis.FirstOrDefault(a => a.Name == footer.Column.SortMemberPath);
        // Footers whose property isn't numeric, or that have no specification or the None
        // aggregate, keep their previous text untouched.
        if (tbContent != null && pi != null && IsNumericType(pi.PropertyType) && footer.FooterSpecification != null && footer.FooterSpecification.Aggregate != FooterAggregate.None)
        {
          decimal value = 0;
          // For nullable properties, Sum counts null as 0 and Avg averages only non-null values.
          // For 2, null, 4 that gives a sum of 6 and an average of 3; if every value is null, the
          // average stays 0.
          if (IsNullableType(pi.PropertyType))
          {
            if (footer.FooterSpecification.Aggregate == FooterAggregate.Sum)
              value = itemsSource.Sum(a => pi.GetValue(a) == null ? 0 : Convert.ToDecimal(pi.GetValue(a)));
            else if (footer.FooterSpecification.Aggregate == FooterAggregate.Avg)
            {
              var nnil = itemsSource.Where(a => (pi.GetValue(a) != null));
              if (nnil.Count() > 0) value = nnil.Average(a => Convert.ToDecimal(pi.GetValue(a)));
            }
          }
          else
          {
            // Non-nullable values are all converted to decimal. A double or float that is NaN,
            // infinite or beyond decimal's range makes Convert.ToDecimal throw OverflowException.
            if (footer.FooterSpecification.Aggregate == FooterAggregate.Sum)
              value = itemsSource.Sum(a => Convert.ToDecimal(pi.GetValue(a)));
            else if (footer.FooterSpecification.Aggregate == FooterAggregate.Avg)
              value = itemsSource.Average(a => Convert.ToDecimal(pi.GetValue(a)));
          }

          // Format is a standard or custom numeric format string for decimal, e.g. "N2" turns
          // 1234.5 into 1,234.50 under an en-US culture; the empty default gives the general
          // format.
          tbContent.Text = value.ToString(footer.FooterSpecification.Format);
        }
      }
    }
    /// <summary>
    /// Accepts the listed integer and floating-point TypeCodes. Anything else, such as
    /// Nullable&lt;int&gt; whose TypeCode is Object, is unwrapped to its underlying type and
    /// checked again. Enum types report their underlying integer's TypeCode, so they pass too.
    /// </summary>
    private static bool IsNumericType(Type t)
    {
      TypeCode typeCode = Type.GetTypeCode(t);
      switch (typeCode)
      {
        case TypeCode.Decimal:
        case TypeCode.Single:
        case TypeCode.Double:
        case TypeCode.Int32:
        case TypeCode.Int64:
        case TypeCode.Int16:
        case TypeCode.Byte:
        case TypeCode.UInt32:
        case TypeCode.UInt64:
        case TypeCode.UInt16:
        case TypeCode.SByte:
          return true;
        default:
          Type ut = Nullable.GetUnderlyingType(t);
          return ut != null && IsNumericType(ut);
      }
    }
    private static bool IsNullableType(Type t)
    {
      return Nullable.GetUnderlyingType(t) != null;
    }

    #endregion Private methods
 }

}
