// Stand-in for Punfai.Report's IReportType (the outside library no registry serves): a kind of output that
// a report is written in. Only the members its callers use, and the one the service hands the work to.
namespace Punfai.Report
{
    public interface IReportType
    {
        string Name { get; }

        /// <summary>Fills the template (null when the report has none) with data and writes the result to output.</summary>
        Task WriteAsync(string? template, IDictionary<string, object?> data, Stream output, bool producePdfA);
    }
}
