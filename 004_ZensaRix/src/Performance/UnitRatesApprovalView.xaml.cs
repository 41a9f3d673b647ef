/*
 * Code-behind for a WPF user control; the constructor only calls InitializeComponent to build the
 * layout declared in its XAML, and the class adds no other behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Prism.Events;


namespace ZensaRix.Performance
{
    #region public partial class UnitRatesApprovalView : UserControl

    public partial class UnitRatesApprovalView : UserControl
    {
        #region constructor

        public UnitRatesApprovalView()
        {
            InitializeComponent();
        }

        #endregion
    }

    #endregion
}
