using System.Windows.Controls;

namespace ZensaRix.Financial;

/// <summary>
/// Interaction logic for PayrollCostView.xaml
/// </summary>
public partial class PayrollCostView : UserControl {

    /// <summary>
    /// Loads the XAML-defined layout; any named elements are only usable after this call.
    /// </summary>
    public PayrollCostView() {
        InitializeComponent();
    }

}
