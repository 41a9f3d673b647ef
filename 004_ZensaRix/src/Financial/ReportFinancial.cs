/*
 * Writes a spreadsheet of weekly production and financial figures: a header row of column names,
 * then one row per ProductionData result. All rows are placed under the 'rows' key and passed to
 * an Excel enumerable filler that writes into a new file. Returns the file path when the fill
 * succeeds and null otherwise.
 */
using Punfai.Report;
using Punfai.Report.OfficeOpenXml.Fillers;
using Punfai.Report.Wpf;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Yummy.Financial;

namespace ZensaRix.Financial;

public class ReportFinancial {

    #region Report Generation
    public static async Task<string?> GenerateStatsReport(IEnumerable<ProductionData> results
        , string preferredFilename, string? outputFolder) {
        //data initialisation
        var filler = new ExcelEnumerableFiller();
        var fillData = new Dictionary<string, object>();
        var rows = new List<object>();
        var columnNames = new List<string>();
        columnNames.AddRange(new string[] { "Week" , "PickedKgs" , "PickedRubbish%", "PackWaste%", "PackedPremium%"
        , "PackedAgrade%", "PackedSeconds%", "Waste%", "WagesPicking", "WagesPacking", "WagesOther", "WagesTotal"
        , "Punnets", "Trays", "PackagingCost", "ProductionCost", "SalesGross", "SalesEstimated", "Freight"
        ,"Royalties", "SalesNet", "Rent", "Cost/Kg", "Return/Kg", "Income"});
        // The header list is the first element of rows, ahead of every data row.
        rows.Add(columnNames);
        foreach(var result in results) {
            // Each row is sized from the header count (25), so index n fills the column named at
            // position n; adding a column needs both a matching header and a matching index.
            var row = new object[columnNames.Count];
            // The Week column is the period start as yyyy-MM-dd text.
            row[0] = result.PeriodStart.ToString("yyyy-MM-dd");
            row[1] = result.PickedKgs;
            row[2] = result.PickedRubbishPercent;
            row[3] = result.PackShedWastePercent;
            row[4] = result.PackedPercentPremium;
            row[5] = result.PackedPercentBGrade;
            row[6] = result.PackedPercentSeconds;
            row[7] = result.WastePercent;
            row[8] = result.WagesPicking;
            row[9] = result.WagesPacking;
            row[10] = result.WagesOther;
            row[11] = result.WagesTotal;
            row[12] = result.SoldPunnets;
            row[13] = result.SoldTrays;
            row[14] = result.PackagingCost;
            row[15] = result.ProductionCost;
            row[16] = result.SalesGross;
            row[17] = result.SalesEstimated;
            row[18] = result.Freight;
            row[19] = result.Royalties;
            row[20] = result.SalesNet;
            row[21] = result.Rent;
            row[22] = result.CostPerKilo;
            row[23] = result.ReturnPerKilo;
            row[24] = result.GrossIncome;
            rows.Add(row);
        }
        fillData.Add("rows", rows);
        //Fill in doc
        string path = WpfReportingService.PrepareOutputFilePath(preferredFilename, outputFolder);
        var output = new FileStream(path, FileMode.Create);
        bool success = await filler.FillAsync(null, fillData, output);
        output.Flush();
        output.Close();
        // A failed fill still leaves the file created, but the caller gets null instead of its
        // path.
        return success ? path : null;
    }

    #endregion
}
