using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Home
{
    /// <summary>
    /// Interaction logic for AussieBattlerView.xaml
    /// </summary>
    public partial class AussieBattlerView : UserControl
    {
        public AussieBattlerView()
        {
            // Loads the XAML-defined controls for this view.
            InitializeComponent();
        }
    }
}
