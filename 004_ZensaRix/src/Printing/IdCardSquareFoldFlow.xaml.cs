/*
 * Code-behind for the ID card square-fold layout that only loads its XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Printing;

public partial class IdCardSquareFoldFlow : UserControl
{
    public IdCardSquareFoldFlow()
    {
        InitializeComponent();
    }
}
