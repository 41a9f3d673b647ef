/*
 * Code-behind for the tray definitions overview view; its constructor loads the XAML markup.
 */
using System.Windows.Controls;

namespace ZensaRix.Setup
{
    public partial class TrayDefinitionsOverviewView : UserControl
    {
        public TrayDefinitionsOverviewView()
        {
            InitializeComponent();
        }
    }
}
