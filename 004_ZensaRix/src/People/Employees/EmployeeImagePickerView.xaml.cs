/*
 * Only loads the user control's layout defined in XAML, with no further logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZensaRix.People.Employees
{
    /// <summary>
    /// Interaction logic for EmployeeImagePickerView.xaml
    /// </summary>
    public partial class EmployeeImagePickerView : UserControl
    {
        public EmployeeImagePickerView()
        {
            InitializeComponent();
        }
    }
}
