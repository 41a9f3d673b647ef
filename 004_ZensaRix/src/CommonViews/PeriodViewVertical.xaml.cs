using System.Windows.Controls;

namespace ZensaRix.CommonViews
{
    /// <summary>
    /// Interaction logic for PeriodViewVertical.xaml
    /// </summary>
    public partial class PeriodViewVertical : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; it has no logic of its own.
        /// </summary>
        public PeriodViewVertical()
        {
            InitializeComponent();
        }
    }
}
