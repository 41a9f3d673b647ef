/*
 * Code-behind for a WPF user control that loads its XAML layout in the constructor and, on a label
 * double-click, reads its data context as a PalletSearchBladeModel.
 */
using System.Windows;
using System.Windows.Controls;
using Punfai.Report.Wpf;

namespace ZensaRix.Shed;

/// <summary>
/// Interaction logic for PalletSearchBlade.xaml
/// </summary>
public partial class PalletSearchBlade : UserControl
{
    #region ctor
    public PalletSearchBlade()
    {
        InitializeComponent();
    }
    #region Handlers

    private void Label_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        var vm = this.DataContext as PalletSearchBladeModel;

    }
    #endregion


}
#endregion
