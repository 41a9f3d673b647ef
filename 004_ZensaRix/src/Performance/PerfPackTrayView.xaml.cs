/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML.
 */
using System.Windows.Controls;
namespace ZensaRix.Performance;
public partial class PerfPackTrayView:UserControl{
 public PerfPackTrayView(){InitializeComponent();}
}
