using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Home
{
    /// <summary>
    /// Interaction logic for SessionDashView.xaml
    /// </summary>
    public partial class SessionDashView : UserControl
    {
        public SessionDashView()
        {
            // Loads the XAML-defined controls for this view.
            InitializeComponent();
        }
    }
}
