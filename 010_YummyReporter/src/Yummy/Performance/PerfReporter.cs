using Punfai.Report;
using Punfai.Report.ReportTypes;
using Yummy.Logging;
using Yummy.Reporter;
using Yummy.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Yummy.Performance
{
    /// <summary>
    /// Writes CSV reports of any kind of work from PerfWorkerPay records into outfolder: one row a
    /// worker (totals, optionally with pay) or one row a work unit (items). Each report returns the
    /// written path, or null with no file written when there are no records.
    /// </summary>
    public class PerfReporter : IPerfReporter
    {
        public const string REPORTNAME_Totals = "Totals";
        public const string REPORTNAME_TotalsAndPay = "Totals & Pay";
        public const string REPORTNAME_Items = "Items";

        protected readonly string outfolder;
        protected readonly IReportingService reportingService;
        protected readonly ILoggerFacade logger;

        public virtual IEnumerable<string> ReportNames { get; } = new[] { REPORTNAME_Totals, REPORTNAME_TotalsAndPay, REPORTNAME_Items };

        protected PerfReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
        {
            this.outfolder = outputFolder;
            this.reportingService = reportingService;
            this.logger = logger;
        }

        public static async Task<IPerfReporter> Create(string outputFolder, ILoggerFacade logger)
            => new PerfReporter(outputFolder, await CreateReportingService(), logger);

        /// <summary>
        /// The one "csv" report, registered without a script, as the other performance reporters do.
        /// </summary>
        protected static Task<IReportingService> CreateReportingService()
            => ReportingService.CreateAssemblyEmbedded(
                new IReportType[] { new XmlReportType(), new CsvReportType(), new TextReportType() },
                Assembly.GetExecutingAssembly(),
                new[] { new ReportInfo.Builder().NoScriptCsv("csv").Build() });

        public virtual Task<string> RunReport(string reportName, IEnumerable<PerfWorkerPay> records, string fileName)
        {
            return reportName switch
            {
                REPORTNAME_Totals => Write(records, r => ToCsvTotals(r, false, null), fileName),
                REPORTNAME_TotalsAndPay => Write(records, r => ToCsvTotals(r, true, null), fileName),
                REPORTNAME_Items => Write(records, PackPunnetPerfReporter.ToCsvItems, fileName),
                _ => throw new NotImplementedException()
            };
        }

        protected async Task<string> Write(IEnumerable<PerfWorkerPay> records, Func<IEnumerable<PerfWorkerPay>, IDictionary<string, object>> toData, string fileName)
        {
            if (records == null || !records.Any())
                return null;

            var data = toData(records);
            string path = FileTool.PrepareOutputFilePath(fileName, outfolder);
            using (var f = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                await reportingService.GenerateReportAsync("csv", data, f);
            }
            return path;
        }

        /// <summary>
        /// One row a worker: the date (or the period, when given), the worker, hours, payable
        /// quantity and rate, pay when asked, and employer. The unit column names the payable
        /// variants the worker's units are paid by.
        /// </summary>
        public static IDictionary<string, object> ToCsvTotals(IEnumerable<PerfWorkerPay> records, bool doPay, IDateRange period)
        {
            var rows = new List<object>();
            var header = new List<object> { "Date", "ID", "Name", "Hours" };
            if (doPay)
            {
                header.Add("Pay");
                header.Add("Pay/hr");
                header.Add("Top Up");
            }
            header.Add("Qty");
            header.Add("Unit");
            header.Add("Qty/hr");
            header.Add("Score");
            header.Add("Employer");
            rows.Add(header);

            foreach (var r in records)
            {
                var w = r.Perf;
                var row = new List<object>();
                row.Add(period != null ? $"{period.StartDate:dd/MM/yyyy}-{period.EndDate:dd/MM/yyyy}" : w.GetSession()?.WorkDate.ToString("dd/MM/yyyy"));
                row.Add(w.EmployeeId);
                row.Add(w.EmployeeName);
                row.Add(Math.Round(w.HoursWorked, 2));
                if (doPay)
                {
                    row.Add(Math.Round(r.Pay, 2));
                    row.Add(r.PayPerHour != null ? Math.Round(r.PayPerHour.Value, 2) : null);
                    row.Add(Math.Round(r.TopUp, 2));
                }
                row.Add(Math.Round(w.PayableQty, 2));
                row.Add(string.Join("/", w.WorkUnits.Select(u => u.PayableVariantName).Where(n => !string.IsNullOrEmpty(n)).Distinct()));
                row.Add(Math.Round(w.UnitsPerHour, 2));
                row.Add(w.ProductivityScore != null ? Math.Round(w.ProductivityScore.Value, 2) : null);
                row.Add(w.EmployerName);
                rows.Add(row);
            }
            return new Dictionary<string, object> { ["rows"] = rows };
        }
    }

    /// <summary>
    /// The performance period's reports: "totals" (one row a worker over the period, with pay),
    /// "items" (one row a work unit) and "daily" (one row a worker a day, with pay).
    /// </summary>
    public class PeriodPerfReporter : PerfReporter
    {
        private IDateRange period;

        private PeriodPerfReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
            : base(outputFolder, reportingService, logger)
        {
        }

        public override IEnumerable<string> ReportNames { get; } = new[] { "totals", "items", "daily" };

        public static new async Task<PeriodPerfReporter> Create(string outputFolder, ILoggerFacade logger)
            => new PeriodPerfReporter(outputFolder, await CreateReportingService(), logger);

        /// <summary>
        /// The period the totals rows are dated with.
        /// </summary>
        public void SetPeriod(IDateRange period) => this.period = period;

        public override Task<string> RunReport(string reportName, IEnumerable<PerfWorkerPay> records, string fileName)
        {
            return reportName switch
            {
                "totals" => Write(records, r => ToCsvTotals(r, true, period), fileName),
                "items" => Write(records, PackPunnetPerfReporter.ToCsvItems, fileName),
                "daily" => Write(records, r => ToCsvTotals(r, true, null), fileName),
                _ => throw new NotImplementedException()
            };
        }
    }
}
