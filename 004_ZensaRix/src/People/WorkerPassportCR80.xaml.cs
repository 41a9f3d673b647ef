using System.Windows.Controls;
using ZensaRix.App;
using Yummy.Employees;

namespace ZensaRix.People;

/// <summary>
/// Interaction logic for WorkerPassportCR80.xaml
/// </summary>
public partial class WorkerPassportCR80 : UserControl
{
    public WorkerPassportCR80()
    {
        InitializeComponent();
    }
}
