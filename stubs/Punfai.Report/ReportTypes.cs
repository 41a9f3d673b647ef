// Stand-in for the XML, CSV and text report types of Punfai.Report (the outside library no registry serves):
// each fills its template and writes the result as UTF-8 text. Only the members their callers use.
using System.Collections;
using System.Globalization;
using System.Security;
using System.Text;

namespace Punfai.Report.ReportTypes
{
    /// <summary>XML output (the XAML of the "wpf" reports): values are XML-escaped.</summary>
    public class XmlReportType : IReportType
    {
        public const string TypeName = "xml";
        public string Name => TypeName;

        public Task WriteAsync(string? template, IDictionary<string, object?> data, Stream output, bool producePdfA)
            => TextOutput.WriteAsync(TemplateFiller.Fill(TextOutput.Need(template, Name), data, v => SecurityElement.Escape(v) ?? ""), output);
    }

    /// <summary>CSV output. With a template each value is written as one CSV field; with none, the data's
    /// "rows" are written as they are: a row is a list of values or a dictionary (its keys, from the first
    /// row, become the header row).</summary>
    public class CsvReportType : IReportType
    {
        public const string TypeName = "csv";
        public string Name => TypeName;

        public Task WriteAsync(string? template, IDictionary<string, object?> data, Stream output, bool producePdfA)
            => TextOutput.WriteAsync(template is null ? CsvRows.Write(data) : TemplateFiller.Fill(template, data, CsvRows.Field), output);
    }

    /// <summary>Plain text output (fixed-width files such as ABA): values are written as they are.</summary>
    public class TextReportType : IReportType
    {
        public const string TypeName = "text";
        public string Name => TypeName;

        public Task WriteAsync(string? template, IDictionary<string, object?> data, Stream output, bool producePdfA)
            => TextOutput.WriteAsync(TemplateFiller.Fill(TextOutput.Need(template, Name), data, v => v), output);
    }

    internal static class TextOutput
    {
        public static string Need(string? template, string type)
            => template ?? throw new InvalidOperationException($"a {type} report needs a template");

        public static async Task WriteAsync(string text, Stream output)
        {
            var bytes = new UTF8Encoding(false).GetBytes(text);
            await output.WriteAsync(bytes);
        }
    }

    internal static class CsvRows
    {
        public static string Write(IDictionary<string, object?> data)
        {
            if (!data.TryGetValue("rows", out var rows) || rows is not IEnumerable list)
                throw new InvalidOperationException("a CSV report with no template needs a \"rows\" list");
            var sb = new StringBuilder();
            bool first = true;
            foreach (var row in list)
            {
                if (row is IDictionary<string, object?> dic)
                {
                    if (first) Line(sb, dic.Keys);
                    Line(sb, dic.Values);
                }
                else if (row is IEnumerable values && row is not string)
                {
                    Line(sb, values);
                }
                else
                {
                    Line(sb, new[] { row });
                }
                first = false;
            }
            return sb.ToString();
        }

        private static void Line(StringBuilder sb, IEnumerable values)
        {
            bool first = true;
            foreach (var v in values)
            {
                if (!first) sb.Append(',');
                sb.Append(Field(Text(v)));
                first = false;
            }
            sb.Append("\r\n");
        }

        private static string Text(object? v) => v switch
        {
            null => "",
            IFormattable f => f.ToString(null, CultureInfo.CurrentCulture),
            _ => v.ToString() ?? ""
        };

        /// <summary>A value as one CSV field: quoted when it holds a comma, quote or line break.</summary>
        public static string Field(string v)
            => v.IndexOfAny([',', '"', '\r', '\n']) >= 0 ? "\"" + v.Replace("\"", "\"\"") + "\"" : v;
    }
}
