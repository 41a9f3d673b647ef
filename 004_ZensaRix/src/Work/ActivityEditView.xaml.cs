using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Work
{
    /// <summary>
    /// Interaction logic for ActivityEditView.xaml
    /// </summary>
    public partial class ActivityEditView : UserControl
    {
        public ActivityEditView()
        {
            InitializeComponent();
        }
    }
}
