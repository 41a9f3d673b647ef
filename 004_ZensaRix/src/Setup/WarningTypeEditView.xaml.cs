using System.Windows.Controls;

namespace ZensaRix.Setup
{
    /// <summary>
    /// Interaction logic for WarningTypeEditView.xaml
    /// </summary>
    public partial class WarningTypeEditView : UserControl
    {
        /// <summary>
        /// Builds the edit view from its XAML.
        /// </summary>
        public WarningTypeEditView()
        {
            InitializeComponent();
        }
    }
}
