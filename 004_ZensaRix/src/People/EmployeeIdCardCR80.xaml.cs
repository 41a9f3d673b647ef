/*
 * Code-behind for a card control; the constructor only loads its XAML markup.
 */
namespace ZensaRix.People;
using Yummy.Employees;

public partial class EmployeeIdCardCR80 : System.Windows.Controls.UserControl
{
    public EmployeeIdCardCR80()
    {
        this.InitializeComponent();
    }
}
