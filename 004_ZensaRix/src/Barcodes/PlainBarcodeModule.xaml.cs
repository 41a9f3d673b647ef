/*
 * Code-behind for the plain barcode view; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Barcodes
{

    public partial class PlainBarcodeModule : UserControl
    {

        public PlainBarcodeModule()
        {
            InitializeComponent();
        }
    }
}
