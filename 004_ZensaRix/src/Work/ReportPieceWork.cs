/*
 * Writes piecework batches to an Excel file: a "rows" list starts with the header row, then each
 * batch adds a title row, one row per record and an empty separator row, and an
 * ExcelEnumerableFiller writes the list into a newly created file. The path is returned when the
 * filler reports success, and null otherwise.
 */
using Punfai.Report.OfficeOpenXml.Fillers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Punfai.Report;
using Punfai.Report.Wpf;

namespace ZensaRix.Work
{
    class ReportPieceWork
    {
        public static async Task<string> ExportExcel(IEnumerable<PieceworkBatchVM> results, string preferredFilename, string outputFolder)
        {
            var excelFiller = new ExcelEnumerableFiller();

            Dictionary<string, object> data = new();
            List<object> items = new();
            List<string> columns = new();
            columns.AddRange(new[] { "Employee Id", "Name", "Description", "Activity", "Unit", "Rate", "Quantity", "Amount", "Start", "Finish", "Lunch", "Hours" });
            items.Add(columns);

            foreach (var item in results)
            {
                var titleRow = new object[columns.Count];
                // The title row uses only the first three cells, so activity, batch description
                // and work date sit under the Employee Id, Name and Description headers.
                titleRow[0] = item.Activity.Description;
                titleRow[1] = item.Description;
                titleRow[2] = item.WorkDate;
                items.Add(titleRow);
                
                foreach (var record in item.Records)
                {
                    var recordRow = new object[columns.Count];
                    recordRow[0] = record.EmployeeId;
                    recordRow[1] = record.Name;
                    recordRow[2] = record.Description;
                    recordRow[3] = item.Activity.Description;
                    recordRow[4] = item.Unit;
                    recordRow[5] = item.Rate;
                    recordRow[6] = record.Quantity;
                    // Amount is quantity times the batch rate, e.g. 40 at 1.25 gives 50.
                    recordRow[7] = record.Quantity * item.Rate;
                    recordRow[8] = record.StartTime.HasValue ? record.StartTime.Value.ToString("dd-MM-yyyy HH:mm") : item.StartedAt.ToString("dd-MM-yyyy HH:mm");
                    recordRow[9] = record.FinishTime.HasValue ? record.FinishTime.Value.ToString("dd-MM-yyyy HH:mm") : item.FinishedAt.ToString("dd-MM-yyyy HH:mm");
                    // Record lunch is already in hours, while batch lunch is minutes converted to
                    // hours, e.g. 45 minutes shows as "0.75 hr".
                    recordRow[10] = record.LunchTime.HasValue? record.LunchTime.Value.ToString("N2") + " hr" : TimeSpan.FromMinutes((double)item.LunchTimeMinutes).TotalHours.ToString("N2") + " hr";
                    // Hours is finish minus start with the same fallbacks as the Start and Finish
                    // cells; lunch is not subtracted.
                    recordRow[11] = ((record.FinishTime ?? item.FinishedAt) - (record.StartTime ?? item.StartedAt)).TotalHours.ToString("0.00");
                    items.Add(recordRow);
                }
                items.Add(new object[columns.Count]);
            }

            data.Add("rows", items);
            var filepath = WpfReportingService.PrepareOutputFilePath(preferredFilename, outputFolder, null);
            // FileMode.Create overwrites a file that already exists at the prepared path.
            FileStream fileStream = new(filepath, FileMode.Create);
            var ok = await excelFiller.FillAsync(null, data, fileStream);

            fileStream.Flush();
            fileStream.Close();
            return ok ? filepath : null;
        }
    }
}
