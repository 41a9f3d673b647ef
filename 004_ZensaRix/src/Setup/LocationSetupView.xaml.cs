/*
 * Code-behind for the location setup view; it only loads the XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Setup
{
    public partial class LocationSetupView : UserControl
    {
        public LocationSetupView()
        {
            InitializeComponent();
        }
    }

}
