/*
 * Constructs the control by loading its markup through InitializeComponent; it holds no other
 * logic.
 */
using System.Windows.Controls;

namespace ZensaRix.Sales
{
    public partial class CustomerEditView : UserControl
    {
        public CustomerEditView()
        {
            InitializeComponent();
        }
    }
}
