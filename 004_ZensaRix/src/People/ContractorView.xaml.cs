/*
 * Code-behind that only loads the contractor page's XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Yummy.Client.UI;

namespace ZensaRix.People;

public partial class ContractorView : UserControl
{
    public ContractorView() => InitializeComponent();
}
