/*
 * Code-behind for a WPF user control containing a performance grid; its only logic is a click
 * handler that unselects every cell in dailyWorkPerfGrid.
 */
using System.Windows;
using System.Windows.Controls;
using Yummy.Performance;

namespace ZensaRix.Performance
{
    #region public partial class RankingView : UserControl

    public partial class RankingView : UserControl
    {
        #region constructor

        public RankingView()
        {
            InitializeComponent();
        }

        #endregion

        private void clearBtn_Click(object sender, RoutedEventArgs e)
        {
            this.dailyWorkPerfGrid.UnselectAllCells();
        }
    }

    #endregion
}
