/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML;
 * it holds no state or logic of its own, so what it shows comes from its bound data.
 */
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Reporter;
using Yummy.Types;
using Prism.Commands;
using Prism.Events;
using Punfai.Report.Wpf;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Controls;
using System.Reactive;
using System.Reactive.Linq;
using Yummy.Packing;
using System.Drawing.Printing;
using Yummy.Logging;
using ZensaRix.Printing; 

namespace ZensaRix.Shed;
/// <summary>
/// Interaction logic for PalletInShedView.xaml
/// </summary>
public partial class PalletInShedView : UserControl
{
    #region Constructors
    public PalletInShedView()
    {
        InitializeComponent();
    }
    #endregion
}
