/*
 * Constructs the shell control by loading its markup through InitializeComponent; it holds no
 * other logic.
 */
using System.Windows.Controls;

namespace ZensaRix.Setup.PageShell
{
    public partial class SetupPageShellView : UserControl
    {
        public SetupPageShellView()
        {
            InitializeComponent();
        }
    }
}
