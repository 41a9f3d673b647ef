using System.Windows.Controls;

namespace ZensaRix.CommonViews
{
    /// <summary>
    /// Interaction logic for SeasonNavigatorView.xaml
    /// </summary>
    public partial class SeasonNavigatorView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; it has no logic of its own.
        /// </summary>
        public SeasonNavigatorView()
        {
            InitializeComponent();
        }
    }
}
