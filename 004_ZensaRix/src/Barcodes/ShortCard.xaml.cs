/*
 * Code-behind for a user control that only initialises its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Barcodes
{
    public partial class ShortCard : UserControl
    {
        public ShortCard()
        {
            InitializeComponent();
        }
    }
}
