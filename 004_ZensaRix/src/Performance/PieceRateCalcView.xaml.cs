/*
 * Code-behind for a WPF user control; the constructor only calls InitializeComponent to build the
 * XAML layout, and the class adds no other behaviour.
 */
using System.Windows.Controls;
using Prism.Events;


namespace ZensaRix.Performance
{
    #region public partial class PieceRateCalcView : UserControl

    public partial class PieceRateCalcView : UserControl
    {
        #region constructor

        public PieceRateCalcView()
        {
            InitializeComponent();
        }

        #endregion
    }

    #endregion
}
