/*
 * Writes picking performance exports to files. Each method builds a header row and data rows into
 * a list stored under the "rows" key and hands that dictionary to a filler. The filler writes into
 * a newly created file at a path from WpfReportingService, and the method returns the path when
 * the fill reports success or null otherwise. CsvPickerTotals writes one row per worker result,
 * with per-unit Kgs and container columns chosen by the report name and optional pay columns, so
 * its column indices are computed from offsets. CSVFullDetails writes a header row alone, and
 * CSVFullDataTrays writes one row per tray of each weigh-in through an Excel filler.
 */
using Punfai.Report.Fillers;using Punfai.Report.OfficeOpenXml.Fillers;using Punfai.Report.Wpf;using System;using System.Collections.Generic;using System.IO;using System.Linq;using System.Text.RegularExpressions;using System.Threading.Tasks;using Yummy.Agronomy;using Yummy.Contractors;using Yummy.Employees;using Yummy.List;using Yummy.Performance;using Yummy.Picking;namespace ZensaRix.Performance;public class ReportPick
{
 public static string[] ReportNames=new[] { ReportKgsContainers,ReportKgsContainersPay,ReportContainers,ReportKgs,ReportHistory};
 public const string ReportKgsContainers="Kgs & Containers";public const string ReportKgsContainersPay="Kgs & Containers & Pay";public const string ReportContainers="Containers";public const string ReportKgs="Kgs";public const string ReportHistory="History";
 public static async Task<string> CsvPickerTotals(IEnumerable<PerfWorkerPay> allresults,string reportName,int? contractorId,string preferredFilename,string outputFolder)
 {
  // A null contractorId keeps every result; otherwise only that contractor's results are written.
  var results=allresults.Where(a=>!contractorId.HasValue||a.Perf.ContractorId==contractorId);
  var showKgs=new[]{ReportKgs,ReportKgsContainers,ReportKgsContainersPay}.Contains(reportName);
  var showContainers=new[]{ReportContainers,ReportKgsContainers,ReportKgsContainersPay}.Contains(reportName);
  var showPay=ReportKgsContainersPay==reportName;
  // When both Kgs and container columns are shown, each unit's container column sits one after its
  // Kgs column.
  var containerOffset=showKgs&&showContainers?1:0;
  // Pay and $/hr add two columns, which pushes the Contractor column two places right.
  var payOffset=showPay?2:0;
  string[] unitNames=results.SelectMany(a=>a.Perf.WorkUnits.Select(b=>b.UnitName)).Distinct().ToArray();
  var filler=new CsvFiller();
  Dictionary<string,object> data=new Dictionary<string,object>();
  List<object> rows=new List<object>();
  List<string> headers=new List<string>();
  headers.Add("WorkDate");
  headers.Add("Id");
  headers.Add("Name");
  foreach (var unitName in unitNames)
  {
   if (showKgs){headers.Add(unitName+" Kgs");}
   // The container header is named from allresults, not only the filtered results.
   if (showContainers){headers.Add(UnitContainerName(unitName,allresults));}
  }
  headers.AddRange(new[]{"ClockHrs","Lunch","WorkHrs","RubbishRatio","Warnings"});
  if (showPay){headers.AddRange(new[]{"Pay","$/hr"});}
  headers.Add("Contractor");
  rows.Add(headers);
  // Example: two units in a Kgs & Containers & Pay report give totalsCol 3+2*2=7, so ClockHrs is
  // column 7 and Contractor is 7+5+2=14, the last of 15 headers.
  int firstUnitCol=3,totalsCol=firstUnitCol+(unitNames.Length*((showKgs?1:0)+(showContainers?1:0))),unitCol;
  foreach (var result in results)
  {
   unitCol=0;
   object[] row=new object[headers.Count];
   row[0]=result.Perf.GetStartTime()?.ToString("yyyy-MM-dd");
   row[1]=result.Perf.EmployeeId;
   row[2]=result.Perf.EmployeeName;
   int index;
   for (index=0;index<unitNames.Length;index++)
   {
    var unitName=unitNames[index];
    // Each unit column holds the picker's Kgs and counts for that unit alone, and Perf must be a
    // PerfPicker or the cast throws.
    var unitVariants=((PerfPicker)result.Perf).WorkUnits.Where(a=>a.UnitName==unitName).SelectMany(a=>a.PayVariants);
    // Kgs, full containers and items are summed separately by the pay kind of each variant.
    var kgs=unitVariants.Where(a=>a.PayById==(int)PayByIndex.KgsPicked).Sum(a=>a.Quantity);var outerCount=unitVariants.Where(a=>a.PayById==(int)PayByIndex.FullContainers).Sum(a=>a.Quantity);var innerCount=unitVariants.Where(a=>a.PayById==(int)PayByIndex.Items).Sum(a=>a.Quantity);
    // A picker without this unit gets a null payBy, which GetValueOrDefault turns into 0.
    var payBy=((PerfPicker)result.Perf).WorkUnits.Where(a=>a.UnitName==unitName).Select(a=>a.PayBy).FirstOrDefault();
    if (showKgs){row[firstUnitCol+unitCol]=Math.Round(kgs,2);}
    // Units paid by items show the item count; every other unit shows the full-container count.
    if (showContainers){row[firstUnitCol+unitCol+containerOffset]=payBy.GetValueOrDefault()==(int)PayByIndex.Items?innerCount:outerCount;}
    // The unit column advances by 2 when Kgs and containers are both shown, else by 1.
    unitCol+=containerOffset+1;
   }
   row[totalsCol]=Math.Round(result.Perf.HoursClocked,2);
   row[totalsCol+1]=Math.Round(result.Perf.LunchTime,2);
   row[totalsCol+2]=Math.Round(result.Perf.HoursWorked,2);
   // A missing rubbish ratio is written as 0.
   row[totalsCol+3]=Math.Round(((PerfPicker)result.Perf).RubbishRatio??0,2);
   row[totalsCol+4]=result.Perf.NumWarnings;
   if (showPay)
   {
    row[totalsCol+5]=Math.Round(result.Pay,2);
    // A missing pay per hour leaves the cell empty.
    row[totalsCol+6]=result.PayPerHour==null?null:Math.Round(result.PayPerHour.Value,2);
   }
   row[totalsCol+5+payOffset]=result.Perf.EmployerName;
   rows.Add(row);
  }
  data.Add("rows",rows);
  var path=WpfReportingService.PrepareOutputFilePath(preferredFilename,outputFolder,null);
  FileStream output=new FileStream(path,FileMode.Create);
  // The filler gets a null template and writes only the rows in data.
  var ok=await filler.FillAsync(null,data,output);
  output.Flush();
  output.Close();
  return ok?path:null;
 }
 public static int PayBy(string unitName,(int PayById,string UnitName,string UnitUrl,string PayByUrl)[] paybys)
 {
  var matches=paybys.Where(a=>a.UnitName==unitName);
  // With no tuple for the unit, the unit is taken to be paid by full containers.
  if (matches.Count()==0){return (int)PayByIndex.FullContainers;}
  return matches.Select(a=>a.PayById).First();
 }
 public static string UnitContainerName(string unitName,IEnumerable<PerfWorkerPay> allresults)
 {
  // From CsvPickerTotals the name comes from the filtered results, a subset of allresults, so a
  // unit is found there.
  var unit=allresults.Select(p=>(PerfPicker)p.Perf).SelectMany(pp=>pp.WorkUnits).Where(a=>a.UnitName==unitName).FirstOrDefault();
  string containerName;
  // The container name is the pay variant that matches the unit's pay kind, else "punnet" for item
  // units and "tray" for the rest.
  if (unit.PayBy==(int)PayByIndex.Items){containerName=unit.PayVariants.FirstOrDefault(a=>a.PayById==unit.PayBy)?.Name??"punnet";}
  else{containerName=unit.PayVariants.FirstOrDefault(a=>a.PayById==unit.PayBy)?.Name??"tray";}
  // Example: "Strawberry tray" with container "tray" is only pluralised, while "Strawberry" with
  // "punnet" becomes the plural of "Strawberry punnet".
  if (unitName.EndsWith(containerName)){return PunnetType.Pluralise(unitName);}
  // A name that holds the container word elsewhere is returned unchanged and not pluralised.
  if (unitName.Contains(containerName)){return unitName;}
  return PunnetType.Pluralise(unitName+" "+containerName);
 }
 public static async Task<string> CSVFullDetails(IEnumerable<PerfWorkerPay> results,IEnumerable<EmployeeSummary> employees,IEnumerable<Field> fields,IEnumerable<Contractor> allcontractors,string outerContainerName,string innerContainerName,string preferredFilename,string outputFolder)
 {
  var filler=new CsvFiller();
  var data=new Dictionary<string,object>();
  var rows=new List<object>();
  var headers=new List<string>();
  headers.AddRange(new[]{"Date","Time","Field","Station","ID","Name",ReportKgs,PunnetType.Pluralise(outerContainerName),$"{outerContainerName}NetAvg"});
  // The inner container column is added only when an inner container name is given.
  if (innerContainerName!=null){headers.Add(PunnetType.Pluralise (innerContainerName));}
  headers.AddRange(new[]{"IsRubbish","Employer",outerContainerName+" numbers"});
  rows.Add(headers);
  data.Add("rows",rows);
  var path=WpfReportingService.PrepareOutputFilePath(preferredFilename,outputFolder,null);
  FileStream output=new FileStream(path,FileMode.Create);
  var ok=await filler.FillAsync(null,data,output);
  output.Flush();
  output.Close();
  return ok?path:null;
 }
 public static async Task<string> CSVFullDataTrays(IEnumerable<PickingWeighInStats> results,IEnumerable<EmployeeSummary> employees,IEnumerable<Contractor> allcontractors,string preferredFilename,string outputFolder)
 {
  var filler=new ExcelEnumerableFiller();
  var data=new Dictionary<string,object>();
  var rows=new List<object>();
  var headers=new List<string>();
  headers.AddRange(new[]{"Date","Time","Field","Station","ID","Name","Gross Weight","TrayNetAvg","IsRubbish","Tray"});
  rows.Add(headers);
  foreach (var weighIn in results)
  {
   // A weigh-in whose employee is not found leaves the name cell empty.
   var employee=employees.FirstOrDefault(a=>a.EmployeeId==weighIn.EmployeeId);
   // Each tray becomes its own row repeating the weigh-in fields, so a weigh-in with no trays adds
   // no rows.
   foreach (var tray in weighIn.GetTrays())
   {
    object[] row=new object[headers.Count];
    row[0]=weighIn.WeighedAt.ToString("yyyy-MM-dd");
    row[1]=weighIn.WeighedAt.ToString("HH:mm:ss");
    row[2]=weighIn.FieldNumber;
    row[3]=weighIn.StationName;
    row[4]=weighIn.EmployeeId;
    row[5]=employee?.DisplayName;
    row[6]=weighIn.GrossWeight;
    // The average net tray weight is rounded to three decimal places.
    row[7]=Math.Round(weighIn.TrayNetWeightAvg,3);
    row[8]=weighIn.IsRubbish?"Rubbish":"";
    row[9]=tray;
    rows.Add(row);
   }
  }
  data.Add("rows",rows);
  var path=WpfReportingService.PrepareOutputFilePath(preferredFilename,outputFolder,null);
  FileStream output=new FileStream(path,FileMode.Create);
  var ok=await filler.FillAsync(null,data,output);
  output.Flush();
  output.Close();
  return ok?path:null;
 }
}
