/*
 * Describes a named report that lists its supported format identifiers and renders a data
 * dictionary in a requested format, returning the output stream inside a ResultMessage.
 */
using Yummy.Types;

namespace Yummy.Reporter;

public interface ITalredexReport
{
    public const string ReportTypeWpf = "wpf";
    public const string ReportTypeMd = "md";
    public const string ReportTypePdf = "pdf";
    public const string ReportTypeCsv = "csv";
    public const string ReportTypeHtml = "html";

    string ReportName { get; }
    string[] Formats { get; }

    Task<ResultMessage<Stream>> RunReport(IDictionary<string, object> data, string format);
}
