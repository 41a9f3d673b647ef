/*
 * Hosts the PerfOverview XAML markup as a WPF user control, and its constructor only loads that
 * markup through InitializeComponent.
 */
using System.Windows.Controls;
using Yummy;
using Yummy.App;
using Yummy.Reporter;
using Yummy.Types;

namespace ZensaRix.Performance
{
    /// <summary>
    /// Interaction logic for PerfOverview.xaml
    /// </summary>
    public partial class PerfOverview : UserControl
    {
        public PerfOverview()
        {
            InitializeComponent();
        }
    }
}
