/*
 * Code-behind for a WPF user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ZensaRix.Barcodes;

public partial class BarcodePreviewView : UserControl
{
    public BarcodePreviewView()
    {
        InitializeComponent();
    }
}
