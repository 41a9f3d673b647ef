using System.Printing;
using System.Windows;
using System.Windows.Controls;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using NorraRel;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.Employees;
using Yummy.List;
using Yummy.Performance;
using ZensaRix.Core;
using ZensaRix.Resources;
using System.Reactive;
using Newtonsoft.Json;
using Punfai.Report;
using ZensaRix.Alpacka;
using Yummy.Workforce;
using ZensaRix.Reports;
using ZensaRix.Agronomy;
using ZensaRix.Export.Payroll;
using ZensaRix.Workforce;
using ZensaRix.Infrastructure;
using Yummy.Finance;
using Yummy.Payments;
using Yummy.Core;
using Yummy.Agronomy.Cropping;
using Yummy.Finance.Invoicing;
using CommunityToolkit.Mvvm.Input;
using ZensaRix.Payments.Invoicing;
using Yummy.Types;

namespace ZensaRix.Performance.PerfPage;

public partial class PickHeaderView {
    /// <summary>
    /// Builds the header from its XAML markup. The data context comes from outside this view.
    /// </summary>
    public PickHeaderView() {
        InitializeComponent();
    }
}
