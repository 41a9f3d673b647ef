/*
 * Code-behind for a landscape card control; it only loads its XAML.
 */
namespace ZensaRix.People;
using Yummy.Employees;

public partial class IdCardLandscape1 : System.Windows.Controls.UserControl
{
    public IdCardLandscape1()
    {
        this.InitializeComponent();
    }
}
