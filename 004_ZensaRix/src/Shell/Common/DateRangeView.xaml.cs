using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Shell.Common
{
  /// <summary>
  /// Interaction logic for DateRangeView.xaml
  /// </summary>
  public partial class DateRangeView : UserControl
  {
    public DateRangeView()
    {
      InitializeComponent();
    }
  }
}
