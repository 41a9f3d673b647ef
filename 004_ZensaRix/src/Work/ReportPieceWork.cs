using Punfai.Report.OfficeOpenXml.Fillers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Punfai.Report;
using Punfai.Report.Wpf;

namespace ZensaRix.Work
{
    /// <summary>
    /// Builds a flat row list for the spreadsheet filler: a header row, then per batch a title row,
    /// one row per record and a blank separator row.
    /// </summary>
    class ReportPieceWork
    {
        public static async Task<string> ExportExcel(IEnumerable<PieceworkBatchVM> results, string preferredFilename, string outputFolder)
        {
            var excelFiller = new ExcelEnumerableFiller();

            Dictionary<string, object> params1 = new();
            List<object> items = new();
            List<string> columns = new();
            // Every row is sized to this column count, so adding a column here widens all rows.
            columns.AddRange(new[] { "Employee Id", "Name", "Description", "Activity", "Unit", "Rate", "Quantity", "Amount", "Start", "Finish", "Lunch", "Hours" });
            items.Add(columns);

            foreach (var item in results)
            {
                var row1 = new object[columns.Count];
                // The batch title row reuses the first three columns for activity, description and
                // work date.
                row1[0] = item.Activity.Description;
                row1[1] = item.Description;
                row1[2] = item.WorkDate;
                items.Add(row1);
                
                foreach (var e1 in item.Records)
                {
                    var row2 = new object[columns.Count];
                    row2[0] = e1.EmployeeId;
                    row2[1] = e1.Name;
                    row2[2] = e1.Description;
                    row2[3] = item.Activity.Description;
                    row2[4] = item.Unit;
                    row2[5] = item.Rate;
                    row2[6] = e1.Quantity;
                    // Amount is quantity times the batch rate, e.g. 40 × 2.00 = 80.00.
                    row2[7] = e1.Quantity * item.Rate;
                    row2[8] = e1.StartTime.HasValue ? e1.StartTime.Value.ToString("dd-MM-yyyy HH:mm") : item.StartedAt.ToString("dd-MM-yyyy HH:mm");
                    row2[9] = e1.FinishTime.HasValue ? e1.FinishTime.Value.ToString("dd-MM-yyyy HH:mm") : item.FinishedAt.ToString("dd-MM-yyyy HH:mm");
                    // Lunch is shown in hours; the batch value is converted from minutes, so 30
                    // minutes shows as "0.50 hr".
                    row2[10] = e1.LunchTime.HasValue? e1.LunchTime.Value.ToString("N2") + " hr" : TimeSpan.FromMinutes((double)item.LunchTimeMinutes).TotalHours.ToString("N2") + " hr";
                    // Hours here are elapsed time without lunch deducted, unlike
                    // CalculateHoursWorked.
                    row2[11] = ((e1.FinishTime ?? item.FinishedAt) - (e1.StartTime ?? item.StartedAt)).TotalHours.ToString("0.00");
                    items.Add(row2);
                }
                items.Add(new object[columns.Count]);
            }

            params1.Add("rows", items);
            var filepath = WpfReportingService.PrepareOutputFilePath(preferredFilename, outputFolder, null);
            FileStream fileStream = new(filepath, FileMode.Create);
            var ok = await excelFiller.FillAsync(null, params1, fileStream);

            fileStream.Flush();
            fileStream.Close();
            // Null signals that the filler reported failure; the file may still have been created.
            return ok ? filepath : null;
        }
    }
}
