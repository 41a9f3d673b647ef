using System.Windows.Controls;

namespace ZensaRix.Performance.PerfPeriod
{
    /// <summary>
    /// Interaction logic for PeriodStatsView.xaml
    /// </summary>
    public partial class PeriodStatsView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the bindings live in the view model.
        /// </summary>
        public PeriodStatsView()
        {
            InitializeComponent();
        }
    }
}
