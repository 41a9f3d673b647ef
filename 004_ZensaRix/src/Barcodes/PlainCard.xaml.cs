/*
 * Code-behind for the card that PlainBarcodeGenerator fills and prints; its constructor only loads
 * the XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Barcodes
{

    public partial class PlainCard : UserControl
    {

        public PlainCard()
        {
            InitializeComponent();
        }
    }
}
