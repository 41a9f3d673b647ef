using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Home
{
    /// <summary>
    /// Interaction logic for NewsView202201.xaml
    /// </summary>
    public partial class NewsView202201 : UserControl
    {
        public NewsView202201()
        {
            // Loads the XAML-defined controls for this view.
            InitializeComponent();
        }
    }
}
