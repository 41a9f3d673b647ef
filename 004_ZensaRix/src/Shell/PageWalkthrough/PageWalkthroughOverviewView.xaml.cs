/*
 * Code-behind for a WPF user control whose only work is loading its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ZensaRix.Shell.PageWalkthrough
{
    public partial class PageWalkthroughOverviewView : UserControl
    {
        public PageWalkthroughOverviewView()
        {
            InitializeComponent();
        }
    }
}
