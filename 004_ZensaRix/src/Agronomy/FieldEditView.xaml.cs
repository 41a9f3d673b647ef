/*
 * Code-behind for the field edit view; it only builds the XAML-defined content.
 */
using System.Windows.Controls;

namespace ZensaRix.Agronomy
{
    public partial class FieldEditView : UserControl
    {
        public FieldEditView()
        {
            InitializeComponent();
        }
    }

}
