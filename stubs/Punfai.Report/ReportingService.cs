// Stand-in for Punfai.Report's ReportingService (the outside library no registry serves): holds report
// infos with their templates, read from an assembly's embedded resources, and writes a report through its
// report type. Only the members its callers use, in the argument forms they call.
using System.Reflection;

namespace Punfai.Report
{
    public interface IReportingService
    {
        /// <summary>Writes report reportName filled with data to output. On failure the reason goes to stdout
        /// (UTF-8) when one is given, and false is returned.</summary>
        Task<bool> GenerateReportAsync(string reportName, IDictionary<string, object?> data, Stream output, Stream? stdout = null, bool producePdfA = false);

        /// <summary>Writes the report, registered under its name, filled with its input parameters.</summary>
        Task<bool> GenerateReportAsync(ReportInfo report, Stream output);
    }

    /// <summary>A store of reports by number, with their scripts.</summary>
    public interface IReportRepository
    {
        Task<ReportInfo> GetAsync(int id);
        Task<string> GetScriptAsync(int id);
    }

    public class ReportingService : IReportingService
    {
        private readonly Dictionary<string, IReportType> types;
        private readonly Dictionary<string, ReportInfo> reports;
        private readonly Dictionary<string, string?> templates;

        private ReportingService(IEnumerable<IReportType> types, Assembly assembly, IEnumerable<ReportInfo> reportInfos)
        {
            this.types = new Dictionary<string, IReportType>();
            foreach (var t in types) this.types[t.Name] = t;
            reports = new Dictionary<string, ReportInfo>();
            templates = new Dictionary<string, string?>();
            foreach (var info in reportInfos)
            {
                reports[info.Name] = info;
                templates[info.Name] = info.TemplateFileName is null ? null : ReadResource(assembly, info.TemplateFileName);
            }
        }

        /// <summary>Scripts are not run by the stand-in; callers pass none.</summary>
        public static Task<IReportingService> CreateAssemblyEmbedded(IEnumerable<IReportType> types, Assembly sourceAssembly, IEnumerable<ReportInfo> reportInfos, IEnumerable<string>? scripts)
            => Task.FromResult<IReportingService>(new ReportingService(types, sourceAssembly, reportInfos));

        public static Task<IReportingService> CreateAssemblyEmbedded(IEnumerable<IReportType> reporttypes, Assembly templateassembly, IEnumerable<ReportInfo> reportinfos)
            => Task.FromResult<IReportingService>(new ReportingService(reporttypes, templateassembly, reportinfos));

        public static Task<IReportingService> CreateAssemblyEmbedded(List<IReportType> reportTypes, Assembly assembly, IEnumerable<ReportInfo> rpts)
            => Task.FromResult<IReportingService>(new ReportingService(reportTypes, assembly, rpts));

        public async Task<bool> GenerateReportAsync(string reportName, IDictionary<string, object?> data, Stream output, Stream? stdout = null, bool producePdfA = false)
        {
            try
            {
                if (!reports.TryGetValue(reportName, out var info))
                    throw new InvalidOperationException($"no report named '{reportName}' is registered");
                if (!types.TryGetValue(info.ReportTypeName, out var type))
                    throw new InvalidOperationException($"report '{reportName}': its report type '{info.ReportTypeName}' is not registered");
                var template = templates[reportName];
                if (info.TemplateFileName != null && template is null)
                    throw new InvalidOperationException($"report '{reportName}': template '{info.TemplateFileName}' is not embedded in the assembly");
                await type.WriteAsync(template, data, output, producePdfA);
                await output.FlushAsync();
                return true;
            }
            catch (Exception ex)
            {
                if (stdout != null)
                {
                    var bytes = System.Text.Encoding.UTF8.GetBytes(ex.Message);
                    await stdout.WriteAsync(bytes);
                }
                return false;
            }
        }

        public Task<bool> GenerateReportAsync(ReportInfo report, Stream output)
            => GenerateReportAsync(report.Name, report.InputParameters, output);

        private static string? ReadResource(Assembly assembly, string name)
        {
            using var stream = assembly.GetManifestResourceStream(name);
            if (stream is null) return null;
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }
    }
}
