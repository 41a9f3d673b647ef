/*
 * Defines a WPF user control whose constructor only calls InitializeComponent.
 */
namespace ZensaRix.Performance.PerfPeriod {
    
    /// <summary>
    /// PerfPeriodView
    /// </summary>
    public partial class PerfPeriodView : global::System.Windows.Controls.UserControl {
        
        public PerfPeriodView() {
            InitializeComponent();
        }
    }
}
