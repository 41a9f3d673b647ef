/*
 * Code-behind for the picking tray barcode view; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Barcodes
{

    public partial class PickingTrayBarcodeModule : UserControl
    {

        public PickingTrayBarcodeModule()
        {
            InitializeComponent();
        }
    }
}
