// Stand-in for Punfai.Report.Ibex's IbexFoReportType (the outside library no registry serves): fills an
// XSL-FO template (values XML-escaped) and hands the document to 009's FODocument, which writes the PDF.
using System.Security;
using System.Text;
using ibex4;

namespace Punfai.Report.Ibex
{
    public class IbexFoReportType : IReportType
    {
        public const string TypeName = "ibexfo";
        public string Name => TypeName;

        public Task WriteAsync(string? template, IDictionary<string, object?> data, Stream output, bool producePdfA)
        {
            var fo = TemplateFiller.Fill(template ?? throw new InvalidOperationException("an FO report needs a template"),
                data, v => SecurityElement.Escape(v) ?? "");
            using var document = new MemoryStream(new UTF8Encoding(false).GetBytes(fo));
            new FODocument().generate(document, output, false);
            return Task.CompletedTask;
        }
    }
}
