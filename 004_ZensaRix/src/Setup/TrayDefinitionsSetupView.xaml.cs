/*
 * Code-behind for the tray definitions setup view; its constructor loads the XAML markup.
 */
using System.Windows.Controls;

namespace ZensaRix.Setup
{
    public partial class TrayDefinitionsSetupView : UserControl
    {
        public TrayDefinitionsSetupView()
        {
            InitializeComponent();
        }
    }
}
