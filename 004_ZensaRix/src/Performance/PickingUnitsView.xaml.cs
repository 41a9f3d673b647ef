/*
 * Code-behind for a units grid view whose only logic is a hyperlink click handler that clears
 * every selected cell in the grid named dailyPickPerfGrid.
 */
using System.Media;
using System.Security;
using System.Windows;
using System.Windows.Controls;

using Yummy.Picking;


namespace ZensaRix.Performance
{
    public partial class PickingUnitsView : UserControl
    {
        public PickingUnitsView()
        {
            InitializeComponent();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            this.dailyPickPerfGrid.UnselectAllCells();
        }
    }
}
