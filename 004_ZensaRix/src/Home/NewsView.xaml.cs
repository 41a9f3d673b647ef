using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Home
{
    /// <summary>
    /// Interaction logic for NewsView.xaml
    /// </summary>
    public partial class NewsView : UserControl
    {
        public NewsView()
        {
            // Loads the XAML-defined controls for this view.
            InitializeComponent();
        }
    }
}
