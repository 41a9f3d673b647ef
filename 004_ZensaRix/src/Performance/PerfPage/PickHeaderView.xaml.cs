/*
 * Code-behind for the pick header view; its constructor only loads the XAML-defined layout.
 */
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
using System.Reactive;
using Newtonsoft.Json;
using Punfai.Report;
using ZensaRix.Agronomy;
using CommunityToolkit.Mvvm.Input;
using Yummy.Types;

namespace ZensaRix.Performance.PerfPage;

public partial class PickHeaderView {
    public PickHeaderView() {
        // Builds the element tree declared in the matching XAML file.
        InitializeComponent();
    }
}
