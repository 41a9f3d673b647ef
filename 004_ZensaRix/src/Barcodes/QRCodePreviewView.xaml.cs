using System.Windows.Controls;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes;

/// <summary>
/// Interaction logic for QRCodePreviewView.xaml
/// </summary>
public partial class QRCodePreviewView : UserControl
{
    /// <summary>
    /// Only loads the XAML; the named transforms and caption are set by code that looks them up by
    /// name.
    /// </summary>
    public QRCodePreviewView() {
        InitializeComponent();
    }
}
