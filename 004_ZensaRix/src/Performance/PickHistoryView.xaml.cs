/*
 * Code-behind for a user control that only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Performance
{
    public partial class PickHistoryView : UserControl
    {
        public PickHistoryView()
        {
            InitializeComponent();
        }
    }
}
