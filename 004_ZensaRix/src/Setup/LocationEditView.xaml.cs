/*
 * Code-behind for the location edit view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Setup
{
    public partial class LocationEditView : UserControl
    {
        public LocationEditView()
        {
            InitializeComponent();
        }
    }
}
