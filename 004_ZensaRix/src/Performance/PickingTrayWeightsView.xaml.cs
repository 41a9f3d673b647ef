/*
 * Code-behind for a user control whose content and bindings all come from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Performance
{
    public partial class PickingTrayWeightsView : UserControl
    {
        public PickingTrayWeightsView()
        {
            InitializeComponent();
        }
    }
}
