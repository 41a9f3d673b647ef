// Stand-in for Punfai.Report.Fillers (the outside library no registry serves): the CSV filler that 004
// calls. Only the members its callers use.
using Punfai.Report.ReportTypes;

namespace Punfai.Report.Fillers
{
    public class CsvFiller
    {
        /// <summary>Writes data as CSV: its "rows" when template is null, else the filled template.
        /// Returns false when it cannot.</summary>
        public async Task<bool> FillAsync(string? template, IDictionary<string, object?> data, Stream output)
        {
            try
            {
                await new CsvReportType().WriteAsync(template, data, output, false);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
