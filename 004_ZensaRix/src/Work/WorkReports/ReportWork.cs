/*
 * Writes work data to CSV files through CsvFiller. Each method builds a header row and one row per
 * item, passes them as a list under the "rows" parameter, and prepares an output path with
 * WpfReportingService. It then fills a newly created file and returns the path, or null when the
 * filler reports failure. MyobExportCSV has a fixed five-column layout. WorkDetailToColumnsCSV
 * picks its columns from what the data holds and resolves ids to names from the lookup lists
 * passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Punfai.Report.Fillers;
using Punfai.Report.Wpf;
using Yummy.Types;
using Yummy.Work;
using Yummy.List;
using Yummy.Employees;
using Punfai.Report;
using Yummy.Contractors;

namespace ZensaRix.Work.WorkReports
{
    public class ReportWork
    {
        public static async Task<string> MyobExportCSV(IEnumerable<MyobReportItem> results, string preferredFilename, string outputFolder)
        {
            var filler = new CsvFiller();

            var par = new Dictionary<string, object>();

            var rows = new List<object>();

            var columns = new List<string>();
            // The header row comes first in rows. Each data row is an object array indexed in this
            // same column order.
            columns.AddRange(new[] { "Date", "Employee Card ID", "Payroll category", "Units", "Job" });
            rows.Add(columns);

            foreach (var item in results)
            {
                var row = new object[columns.Count];
                // Two-digit day and month with a four-digit year, whatever the current culture.
                row[0] = item.Date.ToString("dd/MM/yyyy");
                row[1] = item.EmployeeId;
                row[2] = item.PayrollCategory;
                row[3] = item.Units;
                row[4] = item.Job;

                rows.Add(row);
            }

            par.Add("rows", rows);

            var path = WpfReportingService.PrepareOutputFilePath(preferredFilename, outputFolder);

            // FileMode.Create replaces any existing file at the path.
            var output = new System.IO.FileStream(path, System.IO.FileMode.Create);
            var bytes = await filler.FillAsync(null, par, output);
            output.Flush();
            output.Close();

            // The boolean from FillAsync decides whether the caller gets the path or null.
            return bytes ? path : null;
        }

        public static async Task<string> WorkDetailToColumnsCSV(IEnumerable<WorkDetails> results, IEnumerable<Location> locations, IEnumerable<EmployeeSummary> employees, IEnumerable<TimesheetActivity> activities, IEnumerable<Contractor> contractors, string preferredFilename, string outputFolder)
        {
            var filler = new CsvFiller();

            var par = new Dictionary<string, object>();

            var rows = new List<object>();

            var columns = new List<string>();

            // Each optional column is included when at least one result has that value, judged
            // over all results. That way every row gets the same set of cells.
            var hasDivisions = results.Any(a => a.DivisionCode != null);
            var hasLocations = results.Any(a => a.LocationId != null);
            var hasActivities = results.Any(a => a.ActivityId > 0);
            var hasEmployees = results.Any(a => a.EmployeeId > 0);
            var doRates = results.SelectMany(a => a.Units).Any(a => a.Item4 != null);
            var hasHours = results.Any(a => a.Hours > 0);

            // One unit column per distinct (name, type, rate) triple. This is a deferred query
            // that runs again for the header and for each row, so results is enumerated each time.
            var distinctUnitTypes = results.SelectMany(a => a.Units).Select(a => (a.Item1, a.Item2, a.Item4)).Distinct();

            // With no rate and no rates anywhere, the heading is the name with the pluralised type
            // in brackets. With no rate while other units have rates, " $?" is appended. With a
            // rate, the rate is appended in currency format, for example 1.5 shows as "$1.50"
            // under a dollar culture.
            Func<(string, string, decimal?), string> createHeading = a => a.Item3 == null ? doRates == false ? $"{a.Item1} ({PunnetType.Pluralise(a.Item2)})" : $"{a.Item1} ({PunnetType.Pluralise(a.Item2)}) $?" : $"{a.Item1} ({PunnetType.Pluralise(a.Item2)}) {a.Item3:C}";
            Func<(string, string, decimal, decimal?)[], (string, string, decimal?), decimal> getUnits = (units, k) =>
            {
                // Returns the quantity (Item3) of the first unit whose name, type and rate match
                // the column. It returns 0 when the row has none, so every unit column gets a
                // number.
                if (units.Any(u => k.Item1 == u.Item1 && k.Item2 == u.Item2 && k.Item3 == u.Item4))
                {
                    return units.First(u => k.Item1 == u.Item1 && k.Item2 == u.Item2 && k.Item3 == u.Item4).Item3;
                }
                return 0;
            };

            columns.Add("Date");
            if (hasDivisions)
            {
                columns.Add("Division");
            }
            if (hasLocations)
            {
                columns.Add("Location");
            }
            if (hasEmployees)
            {
                columns.Add("Employee ID");
            }
            if (hasEmployees)
            {
                columns.Add("Employee Name");
            }           
            if (hasActivities)
            {
                columns.Add("Activity");
            }
            foreach (var item in distinctUnitTypes)
            {
                columns.Add(createHeading(item));
            }
            if (hasHours)
            {
                columns.Add("Hours");
            }
            if (hasEmployees)
            {
                columns.Add("Employer");
            }
            rows.Add(columns);


            foreach (var item in results)
            {
                // Looked up once per row and used for both the name cell and the employer cell. It
                // is null when the employee is not in the list.
                var emp = employees.FirstOrDefault(a => a.EmployeeId == item.EmployeeId);

                var row = new List<object>();
                row.Add(item.WorkDate.ToString("dd/MM/yyyy"));
                // Cells are added under the same flags and in the same order as the headings, so
                // each cell lines up with its column.
                if (hasDivisions)
                {
                    row.Add(item.DivisionCode);
                }
                if (hasLocations)
                {
                    // A location or activity missing from its list gives an empty cell rather than
                    // an error.
                    row.Add(locations.FirstOrDefault(l => l.Id == item.LocationId)?.LocationName);
                }
                if (hasEmployees)
                {
                    row.Add(item.EmployeeId);
                }
                if (hasEmployees)
                {
                    row.Add(emp?.DisplayName);
                }
                if (hasActivities)
                {
                    row.Add(activities.FirstOrDefault(a => a.Id == item.ActivityId)?.Description);
                }
                foreach (var k in distinctUnitTypes)
                {
                    row.Add(getUnits(item.Units, k));
                }
                if (hasHours)
                {
                    // Hours are rounded to three decimals, so 7.12345 becomes 7.123.
                    row.Add(Math.Round(item.Hours, 3));
                }
                if (hasEmployees)
                {
                    // The employer is the employee's contractor. The cell is null when no
                    // contractor matches.
                    row.Add(contractors.FirstOrDefault(a => a.Id == emp?.ContractorId)?.ContractorName);
                }

                rows.Add(row);
            }

            par.Add("rows", rows);

            var path = WpfReportingService.PrepareOutputFilePath(preferredFilename, outputFolder);

            var output = new System.IO.FileStream(path, System.IO.FileMode.Create);
            var bytes = await filler.FillAsync(null, par, output);
            output.Flush();
            output.Close();

            return bytes ? path : null;
        }
    }
}
