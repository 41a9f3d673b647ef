/*
 * Code-behind whose constructor only builds the card's XAML-declared layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using ZensaRix.Utils;

namespace ZensaRix.Barcodes
{
    public partial class DoubleQRCard : UserControl
    {
        public DoubleQRCard()
        {
            InitializeComponent();
        }
    }
}
