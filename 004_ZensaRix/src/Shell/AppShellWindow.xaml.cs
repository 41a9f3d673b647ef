/*
 * Code-behind for the shell window and the farm shell view; each constructor only loads its XAML
 * through InitializeComponent.
 */
using System.Windows;
using ZensaRix.App;

namespace ZensaRix.Shell
{
    public partial class AppShellWindow : Window
    {
        public AppShellWindow()
        {
            InitializeComponent();
        }
    }

    public partial class FarmShellView : global::System.Windows.Controls.UserControl
    {
        public FarmShellView()
        {
            InitializeComponent();
        }
    }
}
