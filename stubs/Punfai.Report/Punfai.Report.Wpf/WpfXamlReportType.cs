// Stand-in for Punfai.Report.Wpf's WpfXamlReportType (the outside library no registry serves): a report
// written as XAML (a FlowDocument) for WPF to show or print; values are XML-escaped.
using System.IO;

namespace Punfai.Report.Wpf
{
    public class WpfXamlReportType : IReportType
    {
        public const string TypeName = "wpfxaml";
        public string Name => TypeName;

        public async Task WriteAsync(string? template, IDictionary<string, object?> data, Stream output, bool producePdfA)
        {
            // The plain XML type fills XAML the same way; this type names it for the WPF reports.
            await new ReportTypes.XmlReportType().WriteAsync(template, data, output, producePdfA);
        }
    }
}
