/*
 * Writes picking reports to a file in an output folder and returns the file's path, or null when
 * the filler reports failure. CsvPickerTotals builds one row per picker result, with per-unit
 * kilogram and container columns chosen by the report name; PayBy and UnitContainerName title and
 * fill the container columns from the pay-by entries. CSVFullDetails writes one row per weigh-in
 * with its tray numbers appended. CSVFullDataTrays writes one workbook row per tray. Each method
 * builds a header row followed by data rows under the "rows" key, then hands them to a filler.
 */
using Punfai.Report.Fillers;
using Punfai.Report.OfficeOpenXml.Fillers;
using Punfai.Report.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Yummy.Agronomy;
using Yummy.App;
using Yummy.Contractors;
using Yummy.Employees;
using Yummy.Picking;
using Yummy.List;

namespace ZensaRix.Performance
{
    /// <summary>
    /// Saves a CSV file of Picker stats/totals, named depending on which options are selected.
    /// </summary>
    [Obsolete("Deprecated old picking-screen report surface. Keep only for tray-number history until the modern picking page replaces it.")]
    public class ReportPicking 
    {
        /// <summary>
        /// These are the values a caller can pass as reportName; History sets none of the column
        /// flags below, so that report carries only the identity and summary columns.
        /// </summary>
        public static string[] ReportNames = [ReportKgsContainers, ReportKgsContainersPay, ReportContainers, ReportKgs, ReportHistory];
        public const string ReportKgsContainers = "Kgs & Containers";
        public const string ReportKgsContainersPay = "Kgs & Containers & Pay";
        public const string ReportContainers = "Containers";
        public const string ReportKgs = "Kgs";
        public const string ReportHistory = "History";
        /// <summary>
        /// "CSV file of totals, and if applicable pay, per each unit type (fruit type).
        /// </summary>
        [Obsolete("Deprecated old picking-screen report surface. Use the modern picking/performance report path.")]
        public static async Task<string> CsvPickerTotals(IEnumerable<PerfPickerPayUnits> allresults, string reportName, int? contractorId,
            (int payByType, string unitName, string containerName, string altNames)[] paybys, string preferredFilename, string outputFolder)
        {
            // Filter results by Contractor currently selected (if any), as the available selection of contractors are those involved in the selected date range
            // if contractor Id is null and selectedContractor is null (all contractors), select all pick results (no required contractor).
            var results = allresults.Where(a => 
                contractorId is null || a.Pick.ContractorId == contractorId);

            // Kgs & Containers & Pay turns on all three flags, Kgs & Containers the two unit
            // kinds, and Kgs or Containers a single kind.
            bool showKgs = reportName is ReportKgs or ReportKgsContainers or ReportKgsContainersPay;
            bool showContainers = reportName is ReportContainers or ReportKgsContainers or ReportKgsContainersPay;
            bool showPay = ReportKgsContainersPay == reportName;
            // bothShowing is the gap between a unit's kilogram cell and its container cell.
            // payOffset moves the Contractor cell past the two pay columns when they are present.
            int bothShowing = showKgs && showContainers ? 1 : 0;
            int payOffset = showPay ? 2 : 0;

            // Unit columns cover every unit name found across the filtered results, so each row
            // has the same layout even for pickers who handled only some units.
            string[] unitNames = results.SelectMany(a => a.Pick.PickUnits.Select(a => a.unitName))
                    .Distinct().ToArray();

            var csv = new CsvFiller();
            var data = new Dictionary<string, object>();
            var rows = new List<object>();
            var columns = new List<string>();
            // Header order must match the indexes written into each row below: three identity
            // columns, the unit columns, five summary columns, optional pay columns, then
            // Contractor.
            columns.AddRange(new string[] { "WorkDate", "Id", "Name" });
            foreach (var unitName in unitNames)
            {
                if (showKgs)
                    columns.Add(unitName + " Kgs");
                if (showContainers)
                    columns.Add(UnitContainerName(unitName, paybys));
            }
            columns.AddRange(new string[] { "ClockHrs", "Lunch", "WorkHrs", "RubbishRatio", "Warnings" });
            if (showPay)
                columns.AddRange(["Pay", "$/hr"]);
            columns.Add("Contractor");
            rows.Add(columns);

            int startOfUnits = 3;
            // Worked example: two units with Kgs & Containers gives startOfSummary = 3 + 2 * 2 =
            // 7. ClockHrs then lands in column 7 and Contractor in column 12; with Pay, Contractor
            // moves to column 14.
            int startOfSummary = startOfUnits + unitNames.Length * ((showKgs ? 1 : 0) + (showContainers ? 1 : 0));
            
            foreach (var pickerPay in results)
            {
                // x is the offset of the current unit's first cell. It advances by two when both
                // kinds show and by one otherwise, matching the header.
                int x = 0;
                var row = new object[columns.Count];
                row[0] = pickerPay.WorkDate.ToString("yyyy-MM-dd");
                row[1] = pickerPay.Pick.EmployeeId;
                row[2] = pickerPay.Pick.EmployeeName;
                
                foreach (var unitName in unitNames)
                {

                    // Sums all of the picker's entries for this unit, so a picker with none of it
                    // gets 0 in each cell.
                    decimal qty = pickerPay.Pick.PickUnits.Where(a => a.unitName == unitName).Select(b => b.qty).Sum();
                    float payedPercent = pickerPay.Pick.PickUnits.Where(a => a.unitName == unitName).Select(b => b.payedNetWeightPercent)
                        .Sum();
                    float actualWeight = pickerPay.Pick.PickUnits.Where(a => a.unitName == unitName).Select(b => b.ActualNetWeight)
                        .Sum();

                    if (showKgs)
                        row[startOfUnits + x] = Math.Round(qty, 2);
                    // Under pay-by type 2 the container cell holds the summed actual net weight;
                    // under any other type it holds the summed paid net weight percent. For the
                    // second unit with both kinds showing, x is 2, so kilograms go to column 5 and
                    // the container value to column 6.
                    if (showContainers)
                        row[startOfUnits + x + bothShowing] = PayBy(unitName, paybys) == 2 ? actualWeight : payedPercent;
                    x += bothShowing + 1;
                }
                row[startOfSummary] = Math.Round(pickerPay.HoursClocked, 2);
                row[startOfSummary + 1] = Math.Round(pickerPay.LunchTime, 2);
                row[startOfSummary + 2] = Math.Round(pickerPay.Pick.HoursPicking, 2);
                row[startOfSummary + 3] = Math.Round(pickerPay.Pick.RubbishRatio, 2);
                row[startOfSummary + 4] = pickerPay.Pick.NumWarnings;
                if (showPay)
                {
                    // Missing pay values stay null rather than becoming zero.
                    row[startOfSummary + 5] = pickerPay.Pay is null ? null : Math.Round((decimal)pickerPay.Pay, 2);
                    row[startOfSummary + 6] = pickerPay.PayPerHour is null ? null : Math.Round((decimal)pickerPay.PayPerHour, 2);
                }
                row[startOfSummary + 5 + payOffset] = pickerPay.Pick.ContractorName;

                rows.Add(row);
            }

            data.Add("rows", rows);

            // Print out report
            var preparedReport = WpfReportingService.PrepareOutputFilePath(preferredFilename, outputFolder, null);

            // FileMode.Create overwrites any existing file at the prepared path. The stream is
            // flushed and closed before the result is returned.
            var output = new FileStream(preparedReport, FileMode.Create);
            bool outcome = await csv.FillAsync(null, data, output);
            output.Flush();
            output.Close();
            return outcome ? preparedReport : null;
        }
        /// <summary>
        /// Returns the pay-by type of the first entry for unitName, or 1 when no entry matches.
        /// Callers here only tell 2 apart from every other value.
        /// </summary>
        public static int PayBy(string unitName, (int payByType, string unitName, string containerName, string altNames)[] paybys)
        {
            var payondata = paybys.Where(a => a.unitName == unitName);
            return payondata.Count()==0 ? 1 : payondata.Select(a => a.payByType).First();
        }
        /// <summary>
        /// Builds the container column title for a unit. The type-2 branch takes the entry's
        /// altNames and other types its containerName, with punnet and tray as defaults. If the
        /// unit name already ends with that word, the unit name alone is pluralised; if it contains
        /// the word elsewhere, the name is returned as is; otherwise the word is appended before
        /// pluralising. For example, a unit Blueberry with no entry becomes Pluralise("Blueberry
        /// tray").
        /// </summary>
        public static string UnitContainerName(string unitName, (int payByType, string unitName, string containerName, string altNames)[] paybys)
        {
            string containerName;
            if (PayBy(unitName, paybys) == 2)
                containerName = paybys.Any(a => a.unitName == unitName) ? paybys.Where(a => a.unitName == unitName)
                    .Select(b => b.altNames).First() : "punnet";
            else
                containerName = paybys.Any(a => a.unitName == unitName) ? paybys.Where(a => a.unitName == unitName)
                    .Select(b => b.containerName).First() : "tray";

            if (unitName.EndsWith(containerName))
                return PunnetType.Pluralise(unitName);
            else if (unitName.Contains(containerName))
                return unitName;
            return PunnetType.Pluralise(unitName + " " + containerName);
        }


        /// <summary>
        /// CSV file for each tray (container) on each weighins of each worker 
        /// Report of ALL Tray records for queried contractors
        /// </summary>
        [Obsolete("Deprecated old tray-number history report. Rebuild this on the modern picking page before removing ReportPicking.")]
        public static async Task<string> CSVFullDetails(IEnumerable<PickingWeighInStats> results, 
            IEnumerable<EmployeeSummary> employees, IEnumerable<Field> fields, 
            IEnumerable<Contractor> allcontractors,
            string outerContainerName, string innerContainerName,
            string preferredFilename, string outputFolder)
        {
            var csv = new CsvFiller();
            var data = new Dictionary<string, object>();
            var rows = new List<object>();
            var columns = new List<string>();
            // The header has one tray-numbers column, but each row appends one cell per tray after
            // it, so rows with several trays run past the header's width.
            columns.AddRange(["Date","Time","Field","Station","ID","Name","Gross","Net", PunnetType.Pluralise(outerContainerName),
                outerContainerName + "NetAvg"]);
            // The inner-container column is added here and in each row under the same null check,
            // which keeps header and row cells aligned.
            if (innerContainerName != null)
                columns.Add(PunnetType.Pluralise(innerContainerName));
            columns.AddRange(["IsRubbish", "Employer"]);
            columns.Add(outerContainerName + " numbers");
            rows.Add(columns);
            foreach (PickingWeighInStats result in results)
            {
                // A weigh-in whose employee is missing from the list leaves emp null. The
                // null-conditional accesses then keep the row from throwing, and the name cell is
                // null.
                var emp = employees.FirstOrDefault(a => a.EmployeeId == result.EmployeeId);
                string employerName = allcontractors.FirstOrDefault(a => a.Id == emp?.ContractorId)?.ContractorName;
                string recruiterName = allcontractors.FirstOrDefault(a => a.Id == emp?.RecruiterId)?.ContractorName;
                var row = new List<object>();
                row.Add(result.WeighedAt.ToString("yyyy-MM-dd"));
                row.Add(result.WeighedAt.ToString("HH:mm:ss"));
                // Field holds the display name resolved from the fields list, while the tray
                // workbook writes the raw field number.
                row.Add(Field.GetDisplayName(result.FieldNumber, fields));
                row.Add(result.StationName);
                row.Add(result.EmployeeId);
                row.Add(emp?.DisplayName);
                row.Add(Math.Round(result.GrossWeight, 2));
                row.Add(Math.Round(result.NetWeight, 2));
                row.Add(result.ContainerCount);
                row.Add(Math.Round(result.TrayNetWeightAvg, 2));
                if (innerContainerName != null)
                {
                    row.Add(result.InnerCount);
                }
                row.Add(result.IsRubbish ? "Rubbish" : "");
                row.Add(EmployeeSummary.GetEmployerName(employerName, recruiterName));

                // Tray values follow the fixed columns in the order GetTrays returns them.
                var trays = result.GetTrays();
                foreach (var tray in trays)
                    row.Add(tray);
                rows.Add(row);
            }

            data.Add("rows", rows);

            // Print out report
            var preparedReport = WpfReportingService.PrepareOutputFilePath(preferredFilename, outputFolder, null);

            var output = new FileStream(preparedReport, FileMode.Create);
            bool outcome = await csv.FillAsync(null, data, output);
            output.Flush();
            output.Close();
            return outcome ? preparedReport : null;
        }

        /// <summary>
        /// Xlsx workbook containing one worksheet with a row for each tray
        /// Rows: Date,Time,Field,Station,ID,Name,Gross Weight,TrayNetAvg,IsRubbish,Tray
        /// </summary>
        [Obsolete("Deprecated old picking-screen report surface. Use the modern picking/performance report path.")]
        public static async Task<string> CSVFullDataTrays(IEnumerable<PickingWeighInStats> results, 
            IEnumerable<EmployeeSummary> employees, IEnumerable<Contractor> allcontractors,
            string preferredFilename,string outputFolder)
        {
            // The same header-plus-rows data shape used by the CSV reports is passed to the Excel
            // filler here.
            var book = new ExcelEnumerableFiller();
            var data = new Dictionary<string, object>();
            var rows = new List<object>();
            var columns = new List<string>();
            columns.AddRange(["Date", "Time", "Field", "Station", "ID", "Name",
                "Gross Weight", "TrayNetAvg", "IsRubbish", "Tray"]);
            rows.Add(columns);
            foreach (PickingWeighInStats result in results)
            {
                var emp = employees.FirstOrDefault(a => a.EmployeeId == result.EmployeeId);
                var trays = result.GetTrays();
                // Each tray gets its own row that repeats the weigh-in's fields, so a weigh-in
                // with no trays contributes no rows.
                foreach (var tray in trays)
                {
                    object[] row = new object[columns.Count];
                    row[0] = result.WeighedAt.ToString("yyyy-MM-dd");
                    row[1] = result.WeighedAt.ToString("HH:mm:ss");
                    row[2] = result.FieldNumber;
                    row[3] = result.StationName;
                    row[4] = result.EmployeeId;
                    row[5] = emp?.DisplayName;
                    // Gross weight is written unrounded, while the tray average is rounded to
                    // three places, one more than the CSV reports use.
                    row[6] = result.GrossWeight;
                    row[7] = Math.Round(result.TrayNetWeightAvg, 3);
                    row[8] = result.IsRubbish ? "Rubbish" : "";
                    row[9] = tray;
                    rows.Add(row);
                }
            }

            data.Add("rows", rows);

            // Print out report
            var preparedReport = WpfReportingService.PrepareOutputFilePath(preferredFilename, outputFolder, null);
            var output = new FileStream(preparedReport, FileMode.Create);
            bool outcome = await book.FillAsync(null, data, output);
            output.Flush();
            output.Close();

            return outcome ? preparedReport : null;
        }
    }
}
