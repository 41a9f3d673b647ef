/*
 * Turns packer performance and pay records into CSV report files. Create builds a reporting
 * service with XML, CSV and text report types and one script-less CSV report named "csv".
 * RunReport then maps a report name to one of the PerfWorkerPay* methods. Each of these returns
 * null for null or empty input; otherwise it builds a dictionary whose "rows" list starts with a
 * header row, streams it through the "csv" report into a file under the output folder, and returns
 * that file's path. The static ToCsv* builders only shape data and never touch files.
 */
using Punfai.Report;
using Punfai.Report.ReportTypes;
using Yummy.List;
using Yummy.Logging;
using Yummy.Packing;
using Yummy.Reporter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Yummy.Performance
{
    public class PackPunnetPerfReporter : IPerfReporter
    {
        private const string REPORTNAME_Totals = "Totals";
        private const string REPORTNAME_TotalsAndPay = "Totals & Pay";
        private const string REPORTNAME_Items = "Items";
        private const string REPORTNAME_History = "History";
        private const string REPORTNAME_Waste = "Waste";

        protected string outfolder;
        protected readonly IReportingService reportingService;
        protected readonly ILoggerFacade logger;

        /// <summary>
        /// Holds exactly the names RunReport accepts, so adding a report means adding it both here
        /// and to the switch there.
        /// </summary>
        public IEnumerable<string> ReportNames { get; } = new[]
        {
            REPORTNAME_Totals,
            REPORTNAME_TotalsAndPay,
            REPORTNAME_Items,
            REPORTNAME_History,
            REPORTNAME_Waste
        };

        /// <summary>
        /// Private so that instances come only from Create, which must first await the reporting
        /// service's construction.
        /// </summary>
        private PackPunnetPerfReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
        {
            this.outfolder = outputFolder;
            this.reportingService = reportingService;
            this.logger = logger;
        }

        public static async Task<IPerfReporter> Create(string outputFolder, ILoggerFacade logger)
        {
            // The "csv" name given to NoScriptCsv is the key every GenerateReportAsync call in
            // this class passes, so the two must stay in step.
            IReportingService reportingService = await ReportingService.CreateAssemblyEmbedded(
                new IReportType[]
                {
                    new XmlReportType(),
                    new CsvReportType(),
                    new TextReportType()
                },
                Assembly.GetExecutingAssembly(),
                new[]
                {
                    new ReportInfo.Builder()
                        .NoScriptCsv("csv")
                        .Build()
                });

            return new PackPunnetPerfReporter(outputFolder, reportingService, logger);
        }

        public Task<string> RunReport(string reportName, IEnumerable<PerfWorkerPay> records, string fileName)
        {
            // This method is not async, so an unknown name throws NotImplementedException straight
            // to the caller rather than returning a faulted task.
            return reportName switch
            {
                REPORTNAME_Totals => PerfWorkerPayFlat(records, fileName, false),
                REPORTNAME_TotalsAndPay => PerfWorkerPayFlat(records, fileName, true),
                REPORTNAME_Items => PerfWorkerPayItems(records, fileName),
                REPORTNAME_History => PerfWorkerPayHistory(records, fileName),
                REPORTNAME_Waste => PerfWorkerPayWaste(records, fileName),
                _ => throw new NotImplementedException()
            };
        }

        /// <summary>
        /// When doPay is true the Pay, Pay/hr, Value/hr, Top Up, Score and Experience columns are
        /// added; otherwise only counts, hours and weights appear.
        /// </summary>
        public async Task<string> PerfWorkerPayFlat(IEnumerable<PerfWorkerPay> records, string fileName, bool doPay)
        {
            // Count() walks the whole sequence, and a lazy query is walked again by the builders;
            // a null result means no file was written.
            if (records == null || records.Count() == 0)
                return null;

            var data = ToCsvTotals(records, doPay);

            // FileMode.Create replaces any existing file at the prepared path.
            string path = FileTool.PrepareOutputFilePath(fileName, outfolder);
            using (var f = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                // The stream is disposed only after generation finishes, so the file is complete
                // before its path is returned.
                await reportingService.GenerateReportAsync("csv", data, f);
            }

            return path;
        }


        public async Task<string> PerfWorkerPayItems(IEnumerable<PerfWorkerPay> records, string fileName)
        {
            if (records == null || records.Count() == 0)
                return null;

            var data = ToCsvItems(records);
            string path = FileTool.PrepareOutputFilePath(fileName, outfolder);
            using (var f = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                await reportingService.GenerateReportAsync("csv", data, f);
            }

            return path;
        }

        public async Task<string> PerfWorkerPayHistory(IEnumerable<PerfWorkerPay> records, string fileName)
        {
            if (records == null || records.Count() == 0)
                return null;

            // Only the first record's session supplies the unit list used to build every packer's
            // history.
            var sesstats = records.First().Perf.GetSession();

            // Records whose Perf is not a PerfPacker are skipped quietly here. Rows with IssueType
            // "open" and InnerCount 0 are dropped; an "open" row with InnerCount 3 stays, as do
            // all other types. The survivors are sorted by PackedAt, oldest first.
            var data = ToCsvHistory(PackPunnetHistoryDisplay.FromPerformance(
                records.Where(a => a.Perf is PerfPacker)
                .Select(a => a.Perf as PerfPacker), sesstats.GetUnits())
                .Where(h => h.IssueType != "open" || h.InnerCount != 0)
                .OrderBy(h => h.PackedAt)
                .ToList());

            string path = FileTool.PrepareOutputFilePath(fileName, outfolder);
            using (var f = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                await reportingService.GenerateReportAsync("csv", data, f);
            }

            return path;
        }


        public async Task<string> PerfWorkerPayWaste(IEnumerable<PerfWorkerPay> records, string fileName)
        {
            if (records == null || records.Count() == 0)
                return null;
            // Non-packers are skipped as in the history report; waste rows need no unit list and
            // are sorted by RecordedAt, oldest first.
            var data = ToCsvHistory(PackWasteHistoryDisplay.FromPerformance(
                records.Where(a => a.Perf is PerfPacker)
                .Select(a => a.Perf as PerfPacker))
                .OrderBy(h => h.RecordedAt)
                .ToList());

            string path = FileTool.PrepareOutputFilePath(fileName, outfolder);
            using (var f = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                await reportingService.GenerateReportAsync("csv", data, f);
            }

            return path;
        }

        /// <summary>
        /// Builds one header row, then one row per record. The columns depend on doPay and on the
        /// unit and variant pairs found across all records.
        /// </summary>
        public static IDictionary<string, object> ToCsvTotals(IEnumerable<PerfWorkerPay> records, bool doPay)
        {
            // Any record that is not a PerfPacker aborts the whole report. With empty input All is
            // true and the First call below throws InvalidOperationException; PerfWorkerPayFlat
            // never gets that far with empty input.
            if (!records.All(r => r.Perf is PerfPacker))
            {
                throw new Exception("bad packers, i can't work with this");
            }


            //now we assume all unit variants are the same
            var sample_ses = records.First().Perf.GetSession();

            // The outer and inner count headings come from the costliest unit in the first
            // session: with units costing 1.5 and 4.0, the 4.0 unit's variant names label the
            // columns. On equal cost the earlier unit wins, because OrderByDescending is stable.
            string outercountkey = sample_ses.GetUnits().OrderByDescending(u => u.Cost).First().OuterVariantName;
            string innercountkey = sample_ses.GetUnits().OrderByDescending(u => u.Cost).First().InnerVariantName;

            // Performers are grouped by division, location and activity with no date, so one
            // worker's records from different days fall into the same group.
            var divLocActSessions = records
                .Select(r => r.Perf)
                .GroupBy(p =>
                {
                    var s = p.GetSession();
                    return new { s.DivisionCode, s.DivisionName, s.LocationId, s.LocationName, s.ActivityId, s.ActivityName };
                })
                .Select(a => new TimelessHighLevelSession(a.Key.DivisionCode, a.Key.DivisionName, a.Key.LocationId, a.Key.LocationName, a.Key.ActivityId, a.Key.ActivityName, a))
                .ToList();

            // Each distinct UnitRecord key becomes an extra count column, and distinctness follows
            // UnitRecord's equality. The query is lazy, so it runs again for the header and for
            // every row. Row cells match only on unit name and payable variant, so keys that
            // differ only by division or activity produce columns with equal totals.
            var uniqueUnits = divLocActSessions
                .SelectMany(s => s.PerfWorkers.SelectMany(p => p.WorkUnits)
                                      .GroupBy(u => new UnitRecord(s.DivisionCode, s.DivisionName, s.ActivityId, s.ActivityName, u.UnitName, u.PayableVariantName))
                                      .Select(a => a.Key));

            var dict = new Dictionary<string, object>();
            var workerRows = new List<object>();

            //set header
            var headerRow = new List<object>();

            // Columns must be added in the same order, and under the same doPay checks, as the
            // cells in each worker row below, or values shift under the wrong headings.
            headerRow.Add("Date");
            headerRow.Add("ID");
            headerRow.Add("Name");
            headerRow.Add("Hours");
            if (doPay)
                headerRow.Add("Pay");
            if (doPay)
                headerRow.Add("Pay/hr");
            if (doPay)
                headerRow.Add("Value/hr");
            headerRow.Add(PunnetType.Pluralise(outercountkey));
            headerRow.Add(PunnetType.Pluralise(innercountkey));
            headerRow.Add(PunnetType.Pluralise(innercountkey) + "/hr");
            foreach (var u in uniqueUnits)
                headerRow.Add(PunnetType.Pluralise(u.PayableVariantName) + " (" + u.UnitName + ")");
            if (doPay)
                headerRow.Add("Top Up");
            if (doPay)
                headerRow.Add("Score");
            if (doPay)
                headerRow.Add("Experience");
            headerRow.Add("Warnings");
            headerRow.Add("Waste kgs");
            headerRow.Add("Packed kgs");
            headerRow.Add("Employer");
            workerRows.Add(headerRow);

            foreach (var r in records)
            {
                var packer = r.Perf as PerfPacker;
                var worker = r.Perf;

                var row = new List<object>();
                // A null session leaves the date cell null rather than throwing.
                row.Add(packer.GetSession()?.WorkDate.ToString("dd/MM/yyyy"));
                row.Add(r.Perf.EmployeeId);
                row.Add(r.Perf.EmployeeName);
                row.Add(Math.Round(worker.HoursWorked, 2));
                if (doPay)
                    row.Add(Math.Round(r.Pay, 2));
                if (doPay)
                    row.Add(r.PayPerHour != null ? Math.Round(r.PayPerHour.Value, 2) : null);
                if (doPay)
                    row.Add(worker.PieceValuePerHour != null ? Math.Round(worker.PieceValuePerHour.Value, 2) : null);
                row.Add(Math.Round(packer.OuterCount, 2));
                row.Add(Math.Round(packer.InnerCount, 2));
                row.Add(Math.Round(packer.InnersPerHour, 2));

                foreach (var u in uniqueUnits)
                {
                    // Sums this packer's payable quantity for the column's unit and variant,
                    // giving 0 when the packer has no matching units.
                    var units = packer.WorkUnits.Where(pu => pu.UnitName == u.UnitName && pu.PayableVariantName == u.PayableVariantName);
                    row.Add(units.Sum(f => f.PayableQty));
                }
                if (doPay)
                    row.Add(Math.Round(r.TopUp, 2));
                if (doPay)
                    row.Add(worker.ProductivityScore != null ? Math.Round(worker.ProductivityScore.Value, 2) : null);
                if (doPay)
                    row.Add(packer.Experience);
                row.Add(packer.NumWarnings);
                row.Add(Math.Round(packer.WasteKgs, 2));
                row.Add(Math.Round(packer.Kgs, 2));
                row.Add(packer.EmployerName);
                workerRows.Add(row);
            }
            dict["rows"] = workerRows;
            return dict;
        }

        /// <summary>
        /// Writes one row per work unit rather than per worker, and does not require PerfPacker.
        /// Worker-level figures from Hours to Experience appear only on a worker's first unit row:
        /// a worker with three units yields three rows, with hours filled only on the first. A
        /// worker with no work units adds no rows.
        /// </summary>
        public static IDictionary<string, object> ToCsvItems(IEnumerable<PerfWorkerPay> records)
        {
            var dict = new Dictionary<string, object>();
            var dataRows = new List<object>();
            //set header
            var headerRow = new List<object>();
            headerRow.Add("WorkDate");
            headerRow.Add("ID");
            headerRow.Add("Employee Name");
            headerRow.Add("Crop");
            headerRow.Add("Location");
            headerRow.Add("Activity");
            headerRow.Add("Unit");
            headerRow.Add("Qty");
            headerRow.Add("Measurement");
            headerRow.Add("Rate");
            headerRow.Add("Pay");
            headerRow.Add("Hours");
            headerRow.Add("$/hr");
            headerRow.Add("Qty/hr");
            headerRow.Add("Score");
            headerRow.Add("Experience");
            dataRows.Add(headerRow);

            foreach (var r in records)
            {

                var w = r.Perf;
                var ses = w.GetSession();
                bool first_time = true;
                foreach (var r1 in w.WorkUnits)
                {
                    var row = new List<object>();
                    row.Add(ses.WorkDate.ToString("dd/MM/yyyy"));
                    row.Add(r.Perf.EmployeeId);
                    row.Add(r.Perf.EmployeeName);
                    row.Add(ses.DivisionCode);
                    row.Add(ses.LocationName);
                    row.Add(ses.ActivityName);
                    row.Add(r1.UnitName);
                    row.Add(r1.PayableQty);
                    row.Add(r1.PayableVariantName);
                    row.Add(r1.Rate);
                    row.Add(r1.Pay);
                    row.Add(first_time ? Math.Round(w.HoursWorked, 2) : "");
                    // On the first row a missing pay rate gives null; on later rows the cell is
                    // always an empty string.
                    row.Add(first_time ? r.PayPerHour != null ? Math.Round(r.PayPerHour.Value, 2) : null : "");
                    row.Add(first_time ? Math.Round(w.UnitsPerHour, 2) : "");
                    row.Add(first_time ? w.ProductivityScore != null ? Math.Round(w.ProductivityScore.Value, 2) : null : "");
                    row.Add(first_time ? w.Experience : "");
                    dataRows.Add(row);

                    first_time = false;
                }
            }
            dict["rows"] = dataRows;
            return dict;
        }

        /// <summary>
        /// Date and time of PackedAt go into separate columns, the count is rounded to two places,
        /// and the measurement name is pluralised.
        /// </summary>
        public static IDictionary<string, object> ToCsvHistory(IEnumerable<PackPunnetHistoryDisplay> results)
        {
            var dict = new Dictionary<string, object>();
            var dataRows = new List<object>();
            //set header
            var headerRow = new List<string>();
            headerRow.AddRange(new[] {
                "Date", "Time", "Station", "ID", "Name",   "Unit",  "Unit Detail", "Count", "Measurement", "Type", "Employer"
            });

            dataRows.Add(headerRow);
            foreach (var h in results)
            {
                var row = new List<object>();
                row.Add(h.PackedAt.ToString("yyyy-MM-dd"));
                row.Add(h.PackedAt.ToString("HH:mm:ss"));
                row.Add(h.StationName);
                row.Add(h.EmployeeId);
                row.Add(h.EmployeeName);
                row.Add(h.UnitName);
                row.Add(h.UnitDetail);
                row.Add(Math.Round(h.InnerCount, 2));
                row.Add(PunnetType.Pluralise(h.InnerName));
                row.Add(h.IssueType);
                row.Add(h.ContractorName);
                dataRows.Add(row);
            }
            dict.Add("rows", dataRows);
            return dict;
        }
        /// <summary>
        /// This overload is picked by element type for waste records, and its column order differs
        /// from the packing history: ID and Name come before Station.
        /// </summary>
        public static IDictionary<string, object> ToCsvHistory(IEnumerable<PackWasteHistoryDisplay> results)
        {
            var dict = new Dictionary<string, object>();
            var dataRows = new List<object>();
            //set header
            var headerRow = new List<string>();
            headerRow.AddRange(new[] {
                "Date", "Time", "ID", "Name",  "Station", "Container count",   "Net Weight", "Empty weight", "Employer"
            });

            dataRows.Add(headerRow);
            foreach (var h in results)
            {
                var row = new List<object>();
                row.Add(h.RecordedAt.ToString("yyyy-MM-dd"));
                row.Add(h.RecordedAt.ToString("HH:mm:ss"));
                row.Add(h.EmployeeId);
                row.Add(h.EmployeeName);
                row.Add(h.StationName);
                row.Add(h.ContainerCount);
                row.Add(Math.Round(h.NetWeight, 2));
                row.Add(Math.Round(h.EmptyWeight, 2));
                row.Add(h.ContractorName);
                dataRows.Add(row);
            }
            dict.Add("rows", dataRows);
            return dict;
        }

    }


}
