/*
 * Code-behind for a WPF user control that only loads its XAML layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace ZensaRix.Shell.PageWalkthrough
{
    public partial class PageWalkthroughView : UserControl
    {
        public PageWalkthroughView()
        {
            InitializeComponent();
        }
    }
}
