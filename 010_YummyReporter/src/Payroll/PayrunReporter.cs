/*
 * Renders payslip data into PDF reports, using XSL-FO templates through the Ibex report type, and
 * into CSV sheets. CreateService registers each report definition under a name, with its template
 * taken from the executing assembly's embedded resources, and Create wraps that service in a
 * reporter bound to one output folder. Each public report method follows the same path: it builds
 * a fields dictionary keyed by the names its template reads, reserves a file path in the output
 * folder, opens a write stream, asks the service to render the named report into it, and returns
 * the path. The pay sheet and invoicing reports build their rows here as lists of cells, with the
 * header row first.
 */
using System.Dynamic;
using System.Reflection;

using Punfai.Report;
using Punfai.Report.Ibex;
using Punfai.Report.ReportTypes;

using Yummy.Types;
using Yummy.Contractors;
using Yummy.Work;
using Yummy.Alg;
using Yummy.Logging;
using Yummy.Financial;
using Yummy.Payroll;

namespace Yummy.Reporter.Payroll
{
    using DT = DateTime;

    public partial class PayrunReporter
    {
        /// <summary>
        /// These names are the lookup keys passed to GenerateReportAsync, so each name used there
        /// must match a ReportInfo registered in CreateService; PayslipItemsSheet's value contains
        /// spaces and must match exactly.
        /// </summary>
        public const string REPORTNAME_Payslip = "Payslip";
        public const string REPORTNAME_Payslips = "Payslips";
        public const string REPORTNAME_PayslipItemsSheet = "Payslip Items Sheet";
        public const string REPORTNAME_PaySheet = "Pay Sheet";
        public const string REPORTNAME_PayslipSummary = "Payslip Summary";
        public const string REPORTNAME_ContractorReport = "Contractor Report";
        public const string REPORTNAME_RecruiterReport = "Recruiter Report";
        public const string REPORTNAME_InHouseReport = "InHouse Report";
        public const string REPORTNAME_PaymentSummary = "Payment Summary";
        public const string REPORTNAME_InvoicingReport = "Invoicing report";

        /// <summary>
        /// Folder into which FileTool.PrepareOutputFilePath places every report this instance
        /// writes.
        /// </summary>
        private string outfolder;
        private readonly IReportingService reportingService;

        private readonly ILoggerFacade logger;

        public PayrunReporter(string outputFolder, IReportingService reportingService, ILoggerFacade logger)
        {
            this.outfolder = outputFolder;
            this.reportingService = reportingService;
            this.logger = logger;
        }

        /// <summary>
        /// Registers ten report definitions: seven Ibex PDFs with .fo templates and three CSV
        /// reports, of which only the payslip items sheet names a template. The template names
        /// carry this namespace as a prefix, in the form of manifest resource names.
        /// </summary>
        public static async Task<IReportingService> CreateService()
        {
            var ibex = new IbexFoReportType();
            var csvtype = new CsvReportType();

            var payslip = new ReportInfo(REPORTNAME_Payslip, ibex.Name, "PassThrough", null)
            {
                TemplateFileName = "Yummy.Reporter.Payroll.payslip.fo",
            };

            List<ReportInfo> reports = [
                payslip,
                new ReportInfo(REPORTNAME_Payslips, ibex.Name, "PassThrough", null)
                {
                    TemplateFileName = "Yummy.Reporter.Payroll.payslips.fo",
                },

                new ReportInfo(REPORTNAME_ContractorReport, ibex.Name, "PassThrough", null)
                {
                    TemplateFileName = "Yummy.Reporter.Payroll.contractor.fo",
                },
                new ReportInfo(REPORTNAME_RecruiterReport, ibex.Name, "PassThrough", null)
                {
                    TemplateFileName = "Yummy.Reporter.Payroll.recruiter.fo",
                },
                new ReportInfo(REPORTNAME_InHouseReport, ibex.Name, "PassThrough", null)
                {
                    TemplateFileName = "Yummy.Reporter.Payroll.inhouse.fo",
                },
                new ReportInfo(REPORTNAME_PayslipSummary, ibex.Name, "PassThrough", null)
                {
                    TemplateFileName = "Yummy.Reporter.Payroll.payslip_summary.fo",
                },
                new ReportInfo(REPORTNAME_PaymentSummary, ibex.Name, "PassThrough", null)
                {
                    TemplateFileName = "Yummy.Reporter.Payroll.payment_summary.fo",
                },
                new ReportInfo(REPORTNAME_PayslipItemsSheet, csvtype.Name, "PassThrough", null)
                {
                    TemplateFileName = "Yummy.Reporter.Payroll.payslip_items_sheet.txt",
                },
                new ReportInfo(REPORTNAME_PaySheet, csvtype.Name, "PassThrough", null),
                new ReportInfo(REPORTNAME_InvoicingReport, csvtype.Name, "PassThrough", null)

            ];

            // The executing assembly is passed as the resource source, so the TemplateFileName
            // values must exist as embedded resources of the assembly containing this class.
            return await ReportingService.CreateAssemblyEmbedded([ ibex, csvtype ], Assembly.GetExecutingAssembly(), reports);
        }

        /// <summary>
        /// The factory is async because building the reporting service is async; the public
        /// constructor needs an already built service.
        /// </summary>
        public static async Task<PayrunReporter> Create(string outputFolder, ILoggerFacade logger)
        {
            var rptingservice = await CreateService();
            var reporter = new PayrunReporter(outputFolder, rptingservice, logger);

            return reporter;
        }

        /// <summary>
        /// Writes one payslip PDF whose name comes from the employee and payslip ids, so employee
        /// 42 with payslip 1007 gives "payslip-42-1007.pdf" before PrepareOutputFilePath adjusts
        /// it. The "now" stamp uses local time.
        /// </summary>
        public async Task<string> Payslip(PayslipDisplayViewModel payslip, bool showPersonalLeave, bool showYtd)
        {
            var fields = new Dictionary<string, object?>();
            object dic = ToDic(payslip, showPersonalLeave, showYtd);
            fields["now"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm");

            fields["payslip"] = dic;

            var preferredFilename = $"payslip-{payslip.EmployeeId}-{payslip.PayslipId}.pdf";

            var outputFilepath = FileTool.PrepareOutputFilePath(preferredFilename, outfolder);

            using FileStream pdf = new(outputFilepath, FileMode.Create, FileAccess.Write);

            // The using declaration disposes the stream only when the method ends, after this
            // await, so the file is closed once rendering finishes; FileMode.Create truncates any
            // file already at that path.
            await reportingService.GenerateReportAsync(REPORTNAME_Payslip, fields, pdf);

            return outputFilepath;
        }



        public async Task<string> Payslips(IEnumerable<PayslipDisplayViewModel> payslips, string preferredFilename, bool showPersonalLeave, bool showYtd)
        {
            var fields = new Dictionary<string, object?>();

            // Select is lazy, so ToDic runs for each payslip only when the template enumerates
            // fields["payslips"] during rendering, and again on any further enumeration.
            var dic = payslips.Select(a => ToDic(a, showPersonalLeave, showYtd));

            fields["now"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm");

            fields["payslips"] = dic;

            var outputFilepath = FileTool.PrepareOutputFilePath(preferredFilename, outfolder);

            using FileStream pdf = new(outputFilepath, FileMode.Create, FileAccess.Write);

            await reportingService.GenerateReportAsync(REPORTNAME_Payslips, fields, pdf);

            return outputFilepath;
        }

        // PayslipSummary
        public async Task<string> PayslipsSummary(IEnumerable<PayslipDisplayViewModel> payslips, string preferredFilename)
        {
            var comparisondata = payslips.Cast<IPayCosts>();

            var fields = new Dictionary<string, object?>();

            var dic = payslips.Select(a => ToDic(a, true, false));

            fields["now"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm");

            fields["payslips"] = dic;

            // The header fields come from the first payslip; on an empty sequence ToDic receives
            // null.
            fields["payslip"] = ToDic(payslips.FirstOrDefault(), true, false);

            // "c2" formats with the current culture's currency symbol and two decimals; in en-US,
            // 1234.5 gives "$1,234.50".
            fields["TotalGrossWage"] = comparisondata.Sum(a => a.GrossPay).ToString("c2");
            fields["TotalTax"] = comparisondata.Sum(a => a.Tax).ToString("c2");
            fields["TotalNetWage"] = comparisondata.Sum(a => a.NetPay).ToString("c2");
            fields["TotalSuper"] = comparisondata.Sum(a => a.SuperPayable).ToString("c2");

            // Count is an int, unlike the totals, which are preformatted strings.
            fields["TotalPayslips"] = payslips.Count();

            var outputFilepath = FileTool.PrepareOutputFilePath(preferredFilename, outfolder);

            using FileStream pdf = new(outputFilepath, FileMode.Create, FileAccess.Write);

            await reportingService.GenerateReportAsync(REPORTNAME_PayslipSummary, fields, pdf);

            return outputFilepath;
        }


        /// <summary>
        /// ToFlatDic yields several rows per payslip, and SelectMany joins them into one row
        /// sequence for the CSV template, in payslip order.
        /// </summary>
        public async Task<string> PayItemSheet(IEnumerable<PayslipDisplayViewModel> payslips, string preferredFilename)
        {
            var fields = new Dictionary<string, object?>();

            var rows = payslips.SelectMany(a => ToFlatDic(a));

            fields["now"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm");

            fields["rows"] = rows;

            var outputFilepath = FileTool.PrepareOutputFilePath(preferredFilename, outfolder);

            // The explicit block closes the file before the path is returned.
            using (var output = new FileStream(outputFilepath, FileMode.Create, FileAccess.Write))
            {
                await reportingService.GenerateReportAsync(REPORTNAME_PayslipItemsSheet, fields, output);
            }

            return outputFilepath;


        }

        /// <summary>
        /// Builds a sheet with one row per payslip. Hourly items (ids below 100 equal to Hourly)
        /// give an hours column per activity. Other items with ids below 100 give a quantity column
        /// per distinct Description, and a gross wage column ends each row.
        /// </summary>
        public async Task<string> PaySheet(IEnumerable<PayslipDisplayViewModel> payslips, string preferredFilename)
        {
            var hours = payslips.SelectMany(p => p.PayslipItems).Where(a => a.ItemType.Id < 100 && a.ItemType.Id == (int)PayCostType.Hourly);

            var piece = payslips.SelectMany(p => p.PayslipItems).Where(a => a.ItemType.Id < 100 && a.ItemType.Id != (int)PayCostType.Hourly);

            string[] hourlyheaders;

            // Headers are the distinct activity descriptions, sorted with the default string
            // comparer. With Harvest and Pruning items plus an hourly item without an activity,
            // the result is ["Harvest", "Pruning", "Other"]; "Other" is always last.
            var hourlyActivityNames = hours.Where(a => a.Activity != null).Select(i => i.Activity!.Description).Distinct().OrderBy(a => a);

            // hours is a lazy query, so this re-runs the filter over every payslip item.
            if (hours.Any(a => a.Activity == null))
            {
                hourlyheaders = [.. hourlyActivityNames, "Other"];
            }
            else
            {
                hourlyheaders = [.. hourlyActivityNames];
            }
            
            // Non-hourly columns are keyed by the item Description, not by activity.
            var nonhourlyheaders = piece.Select(a => a.Description).Distinct().OrderBy(a => a).ToArray();

            var fields = new Dictionary<string, object?>();

            var sheet = new List<List<object>>();

            // Header
            sheet.Add(getPaySheetHeader(hourlyheaders, nonhourlyheaders));

            // Data
            var rows = payslips.Select(a => getPaySheetRow(a, hourlyheaders, nonhourlyheaders));

            // The header and the data rows both walk hourlyheaders and then nonhourlyheaders in
            // array order, so changing the column order in one method requires the same change in
            // the other.
            sheet.AddRange(rows);

            fields["rows"] = sheet;

            var outputFilepath = FileTool.PrepareOutputFilePath(preferredFilename, outfolder);

            using (var output = new FileStream(outputFilepath, FileMode.Create, FileAccess.Write))
            {
                await reportingService.GenerateReportAsync(REPORTNAME_PaySheet, fields, output);
            }

            return outputFilepath;
        }

        /// <summary>
        /// Three fixed columns, then hourly columns suffixed " (hrs)", for example "Harvest (hrs)",
        /// then non-hourly descriptions, then "Gross wage".
        /// </summary>
        private static List<object> getPaySheetHeader(string[] hourlyheaders, string[] nonhourlyheaders)
        {
            List<object> hourlies = ["Employee Id", "Name", "Employer"];
            hourlies.AddRange(hourlyheaders.Select(a => $"{a} (hrs)"));
            hourlies.AddRange(nonhourlyheaders);
            hourlies.Add("Gross wage");
            return hourlies;
        }

        private static List<object> getPaySheetRow(PayslipDisplayViewModel payslip, string[] hourlyheaders, string[] nonhourlyheaders)
        {
            IPayCosts payslipdata = payslip;
            var hourlies = new List<object>();

            hourlies.Add(payslip.EmployeeId);
            hourlies.Add(payslip.EmployeeName);
            hourlies.Add(payslip.EmployerName);
            // Each hourly column sums Quantity over the payslip's hourly items, with a null
            // quantity counted as 0.
            for (int i = 0; i < hourlyheaders.Length; i++)
            {
                // When "other"
                if (i == hourlyheaders.Length - 1 && hourlyheaders[i] == "Other")
                {
                    // This checks every item on the payslip, not just hourly ones. When none lacks
                    // an activity, the "Other" column falls through to the general sum below,
                    // which compares Activity?.Description with the literal "Other".
                    if (payslip.PayslipItems.Any(a => a.Activity == null))
                    {
                        hourlies.Add(
                            payslip.PayslipItems
                                   .Where(a => a.ItemType.Id < 100 && a.ItemType.Id == (int)PayCostType.Hourly && a.Activity == null)
                                   .Sum(b => b.Quantity ?? 0)
                            );
                        continue;
                    }
                }

                // Activity?.Description is null when there is no activity, so such items never
                // match a named header. Hourly Harvest items of 3.5 and 4 hours give 7.5 in the
                // "Harvest (hrs)" cell.
                hourlies.Add(payslip.PayslipItems
                                    .Where(a => a.ItemType.Id < 100 && a.ItemType.Id == (int)PayCostType.Hourly && a.Activity?.Description == hourlyheaders[i])
                                    .Sum(b => b.Quantity ?? 0));
            }

            // Sums Quantity, not money, for each non-hourly description, so repeated items with
            // the same description add up in one cell.
            for (int i = 0; i < nonhourlyheaders.Length; i++)
            {
                var hrs = payslip.PayslipItems
                            .Where(a => a.ItemType.Id < 100 && a.ItemType.Id != (int)PayCostType.Hourly && a.Description == nonhourlyheaders[i])
                            .Sum(b => b.Quantity ?? 0);

                hourlies.Add(hrs);
            }

            // The gross figure is read through the IPayCosts view of the payslip.
            hourlies.Add(payslipdata.GrossPay);

            return hourlies;
        }

        /// <summary>
        /// Lists flattened pay items with CostTypeId below 99, one row each. It renders through the
        /// Pay Sheet definition, which reads only fields["rows"] as a header row followed by data
        /// rows.
        /// </summary>
        public async Task<string> InvoicingReport(IEnumerable<PayslipDisplayViewModel> payslips, string preferredFilename)
        {
            // The sort groups rows by employer, location, activity, rate, basis and level before
            // date and employee id, so identical billing lines sit together. ToList evaluates the
            // query once before rows are built.
            var all = PayItemFlat.FromPayslips(payslips)
                                 .Where(a => a.CostTypeId < 99)
                                 .OrderBy(a => a.EmployerName)
                                 .ThenBy(a => a.LocationName)
                                 .ThenBy(a => a.ActivityName)
                                 .ThenBy(a => a.Rate)
                                 .ThenBy(a => a.EmployeeBasis)
                                 .ThenBy(a => a.EmployeeLevel)
                                 .ThenBy(a => a.WorkDate)
                                 .ThenBy(a => a.EmployeeId)
                                 .ToList();

            var fields = new Dictionary<string, object?>();

            var sheet = new List<List<object>>();

            // Header
            List<object> header = ["Date", "ID", "Name", "Activity", "Qty", "Rate", "Level", "Location", "Hours"];
            // The nine header cells match, in order, the nine cells built by
            // getHourlyInvoicingRow.
            sheet.Add(header);


            // Data
            var rows = all.Select(a => getHourlyInvoicingRow(a));

            sheet.AddRange(rows);

            fields["rows"] = sheet;

            var outputFilepath = FileTool.PrepareOutputFilePath(preferredFilename, outfolder);

            using (var output = new FileStream(outputFilepath, FileMode.Create, FileAccess.Write))
            {
                await reportingService.GenerateReportAsync(REPORTNAME_PaySheet, fields, output);
            }

            return outputFilepath;
        }

        /// <summary>
        /// Formats dates as current-culture short dates and rates as currency with four decimals,
        /// so 27.5 gives "$27.5000" in en-US. The cost type name stands in when there is no
        /// activity name, and basis and level share one cell, joined by a space.
        /// </summary>
        private static List<object> getHourlyInvoicingRow(PayItemFlat item)
        {
            return [
                $"{item.WorkDate:d}",
                item.EmployeeId,
                item.EmployeeName,
                item.ActivityName ?? item.CostTypeName,
                item.Quantity,
                $"{item.Rate:c4}",
                $"{item.EmployeeBasis} {item.EmployeeLevel}",
                item.LocationName,
                item.HoursWorked
            ];
        }

        /// <summary>
        /// Builds three views of the payroll: an in-house report from the week, payslips,
        /// contractor and super rate; a per-activity gross cost breakdown of all payslip items
        /// against the given activities; and business allocations merged across hourly and piece
        /// costs from that report's cost centres. Each is converted to dictionaries for the
        /// template, along with per-business totals.
        /// </summary>
        public async Task<string> InHousePayReport(YummyWeek week, Contractor? contractor, IEnumerable<PayslipDisplayViewModel> payslips, Contractor? farm, IEnumerable<TimesheetActivity> activities, decimal superRate)
        {
            var cpr = InHousePayrollReport.FromPayslips(week, payslips, contractor, superRate);
            var ca = PayrollCostsPreProcessor.BreakdownToGrossActivityCosts(payslips.SelectMany(a => a.PayslipItems), activities);
            var ba = BusinessCostAllocation.MergeHourlyAndPiece(cpr.CostCentres.GetAllocations());


            // Flatten into dictionary
            var fields = new Dictionary<string, object?>();

            var dcpr = ToDic(cpr);
            var dfarm = ToDic(farm);
            var dca = ToDic(ca);
            var dba = ToDic(ba);
            var dbatotals = ToTotals(ba);

            // DT is the file's alias for DateTime.
            fields["now"] = DT.Now.ToString("yyyy-MM-dd HH:mm");
            fields["cpr"] = dcpr;      // cpr fields
            fields["farm"] = dfarm;     // farm fields
            fields["costs"] = dca;    // detailed per contractor payroll
            fields["bcosts"] = dba; // detailed per business payroll
            fields["btotals"] = dbatotals; // per business totals


            // The file name takes the contractor's name, so a contractor called Hillside gives
            // "Hillside Payroll Report.pdf".
            var preferredFilename = $"{contractor.ContractorName} Payroll Report.pdf";

            var outputFilepath = FileTool.PrepareOutputFilePath(preferredFilename, outfolder);

            using FileStream pdf = new(outputFilepath, FileMode.Create);

            await reportingService.GenerateReportAsync(REPORTNAME_InHouseReport, fields, pdf);

            return outputFilepath;
        }
    }
}
