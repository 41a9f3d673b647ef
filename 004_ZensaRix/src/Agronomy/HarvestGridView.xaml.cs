/*
 * Code-behind for a grid view that only loads its XAML, plus a small record holding one status
 * band's label, value, detail and refresh flag.
 */
using System.Windows.Controls;

namespace ZensaRix.Agronomy;

/// <summary>
/// Interaction logic for HarvestGridView.xaml
/// </summary>
public partial class HarvestGridView : UserControl
{
    public HarvestGridView()
    {
        InitializeComponent();
    }
}

/// <summary>
/// Properties are set only by the constructor; IsRefreshing defaults to false.
/// </summary>
public class HarvestBandStatus
{
    public HarvestBandStatus(string label, string value, string detail, bool isRefreshing = false)
    {
        Label = label;
        Value = value;
        Detail = detail;
        IsRefreshing = isRefreshing;
    }

    public string Label { get; private set; }
    public string Value { get; private set; }
    public string Detail { get; private set; }
    public bool IsRefreshing { get; private set; }
}
