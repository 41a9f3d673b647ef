using System.Windows.Controls;

namespace ZensaRix.People
{
    /// <summary>
    /// Interaction logic for TagNumberSetupView.xaml
    /// </summary>
    public partial class TagNumberSetupView : UserControl
    {
        public TagNumberSetupView()
        {
            InitializeComponent();
        }
    }
}
