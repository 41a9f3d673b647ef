/*
 * Code-behind for the record transfer view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ZensaRix.Performance.Pick;

public partial class PickingWorkerRecordTransferView : UserControl
{
    public PickingWorkerRecordTransferView()
    {
        InitializeComponent();
    }
}
