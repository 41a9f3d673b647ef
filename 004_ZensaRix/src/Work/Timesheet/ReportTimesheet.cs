/*
 * Exports timesheet records to an Excel file. It builds a list of rows with a header row first,
 * hands them to the Excel filler under the "rows" key, and writes the result to a path prepared by
 * the reporting service. It returns that path if filling succeeds, otherwise null.
 */
using Punfai.Report;
using Punfai.Report.OfficeOpenXml.Fillers;
using Punfai.Report.Wpf;
using System;
using System.Collections.Generic;
using System.IO;
using Yummy.Work;

namespace ZensaRix.Work.Timesheet
{
    public class ReportTimesheet
    {
        public static async System.Threading.Tasks.Task<string> ExportTimesheet(
            IEnumerable<TimesheetRecordVM> results,
            string preferredFilename,
            string outputFolder
            )
        {
            var filler = new ExcelEnumerableFiller();

            var data = new Dictionary<string, object>();

            List<object> rows = new List<object>();
            List<string> heads = new List<string>();
            heads.AddRange(new string[] { "Date", "Id", "Name", "Start", "Finish", "Lunch", "Hours", "Activity", "Contractor", "Station", "Location", "Division", "Work type"});
            rows.Add(heads);

            foreach (TimesheetRecordVM entry in results)
            {
                // Each row is sized from the header list, so adding a column means adding both a
                // header and a matching index assignment below.
                object[] row = new object[heads.Count];
                // The start date is used, or the finish date if there is no start; the date is
                // null if both are missing.
                row[0] = (entry.StartTime ?? entry.FinishTime)?.Date;
                row[1] = entry.EmployeeId;
                row[2] = entry.EmployeeName;
                row[3] = entry.StartTime;
                row[4] = entry.FinishTime;
                row[5] = entry.LunchTime;
                row[6] = entry.HoursWorked;
                row[7] = entry.ActivityName;
                row[8] = entry.ContractorName;
                row[9] = entry.Station;
                row[10] = entry.LocationName;
                row[11] = entry.Activity?.DivisionCode;
                // Hourly takes precedence when both flags are set; a row with neither flag gets an
                // empty string.
                row[12] = entry.IsHourly ? "hourly" : entry.IsPiecework ? "piecework" : "";
                rows.Add(row);
            }

            data.Add("rows", rows);

            var name = WpfReportingService.PrepareOutputFilePath(
                preferredFilename,
                outputFolder, null);

            // FileMode.Create overwrites any existing file at the prepared path.
            var output = new FileStream(name, FileMode.Create);

            var filled = await filler.FillAsync(null,
                data, output);

            output.Flush();
            output.Close();

            return filled ? name : null;
        }
    }
}
