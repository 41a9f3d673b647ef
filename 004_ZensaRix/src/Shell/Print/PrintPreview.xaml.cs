using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.Shell.Print
{
    /// <summary>
    /// Interaction logic for PrintPreview.xaml
    /// </summary>
    public partial class PrintPreview : UserControl
    {
        /// <summary>
        /// Hosts the preview layout defined in its XAML.
        /// </summary>
        public PrintPreview()
        {
            InitializeComponent();
        }
    }
}
