// Stand-in for Punfai.Report.OfficeOpenXml.Fillers (the outside library no registry serves): the
// spreadsheet filler that 004 calls, writing the workbook with the served ClosedXML. Only the members its
// callers use.
using System.Collections;
using ClosedXML.Excel;

namespace Punfai.Report.OfficeOpenXml.Fillers
{
    public class ExcelEnumerableFiller
    {
        /// <summary>Writes the data's "rows" (each a list of values) to the first sheet of an .xlsx
        /// workbook, a row per row; numbers and dates stay numbers and dates. The template is not used.
        /// Returns false when there are no rows.</summary>
        public Task<bool> FillAsync(string? template, IDictionary<string, object?> data, Stream output)
        {
            if (!data.TryGetValue("rows", out var rows) || rows is not IEnumerable list) return Task.FromResult(false);
            using var book = new XLWorkbook();
            var sheet = book.AddWorksheet("Sheet1");
            int r = 1;
            foreach (var row in list)
            {
                int c = 1;
                IEnumerable values = row is IEnumerable e && row is not string ? e : new[] { row };
                foreach (var v in values)
                {
                    var cell = sheet.Cell(r, c++);
                    switch (v)
                    {
                        case null: break;
                        case DateTime d: cell.Value = d; break;
                        case bool b: cell.Value = b; break;
                        case string s: cell.Value = s; break;
                        case IConvertible n when v is int or long or short or decimal or double or float or byte:
                            cell.Value = n.ToDouble(null); break;
                        default: cell.Value = v.ToString(); break;
                    }
                }
                r++;
            }
            book.SaveAs(output);
            return Task.FromResult(true);
        }
    }
}
