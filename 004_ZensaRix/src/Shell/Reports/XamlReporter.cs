using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace ZensaRix.Shell.Reports;

/// <summary>
/// Turns the XAML that the "wpf" reports write into flow documents, and flow documents into a
/// control that prints as a page.
/// </summary>
public static class XamlReporter
{
    /// <summary>
    /// The FlowDocument the XAML stream holds, read from its current position.
    /// </summary>
    public static FlowDocument ProduceFlowDocument(Stream xaml) => (FlowDocument)XamlReader.Load(xaml);

    /// <summary>
    /// The FlowDocument the XAML text holds.
    /// </summary>
    public static FlowDocument ProduceFlowDocument(string xaml) => (FlowDocument)XamlReader.Parse(xaml);

    /// <summary>
    /// The document in a viewer without scroll bars that stretches over the page, its content
    /// centred on it.
    /// </summary>
    public static Control CenterAndStretch(FlowDocument flow)
    {
        return new FlowDocumentScrollViewer
        {
            Document = flow,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
        };
    }
}
