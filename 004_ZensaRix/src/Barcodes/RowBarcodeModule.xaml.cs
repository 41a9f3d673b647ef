using System.Windows.Controls;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes;

/// <summary>
/// Interaction logic for RowBarcodeModule.xaml
/// </summary>
public partial class RowBarcodeModule : UserControl
{
    /// <summary>
    /// Only loads the XAML; the scale transform and text blocks are found by name when pages are
    /// built.
    /// </summary>
    public RowBarcodeModule() {
        InitializeComponent();
    }
}
