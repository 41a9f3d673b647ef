// Stand-in for Punfai.Report's ReportInfo (the outside library no registry serves): names a report, the
// report type that writes it and the embedded template it fills. Only the members its callers use.
namespace Punfai.Report
{
    public class ReportInfo
    {
        /// <summary>The script the caller names ("PassThrough": the data is handed to the template as it is).
        /// The stand-in runs no scripts; the callers prepare their data in C# before generating.</summary>
        public ReportInfo(string name, string reporttypename, string? script = null, string? outputTransformationName = null)
        {
            Name = name;
            ReportTypeName = reporttypename;
            Script = script;
            OutputTransformationName = outputTransformationName;
        }

        public string Name { get; }
        public string ReportTypeName { get; }
        public string? Script { get; set; }
        public string? OutputTransformationName { get; }

        /// <summary>The manifest resource name of the template, or null for a report with none.</summary>
        public string? TemplateFileName { get; set; }

        public class Builder
        {
            private string? name;
            private string? type;
            private string? script;
            private string? template;

            /// <summary>A report written by the XML type (XAML for "wpf"), its data prepared in C#.</summary>
            public Builder CsXml(string name) => Set(name, ReportTypes.XmlReportType.TypeName, "cs");

            /// <summary>A CSV report whose data is prepared in C#.</summary>
            public Builder CsCsv(string name) => Set(name, ReportTypes.CsvReportType.TypeName, "cs");

            public Builder NoScript(string name, IReportType reportType, string? templateFileName)
            {
                Set(name, reportType.Name, null);
                template = templateFileName;
                return this;
            }

            /// <summary>A CSV report; with no template the data's "rows" are written as they are.</summary>
            public Builder NoScriptCsv(string name, string? templateFileName = null)
            {
                Set(name, ReportTypes.CsvReportType.TypeName, null);
                template = templateFileName;
                return this;
            }

            public Builder TemplateFileName(string templateFileName)
            {
                template = templateFileName;
                return this;
            }

            public ReportInfo Build()
            {
                if (name is null || type is null)
                    throw new InvalidOperationException("ReportInfo.Builder: name the report and its type before Build");
                return new ReportInfo(name, type, script) { TemplateFileName = template };
            }

            private Builder Set(string name, string type, string? script)
            {
                this.name = name;
                this.type = type;
                this.script = script;
                return this;
            }
        }
    }
}
