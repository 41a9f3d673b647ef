/*
 * Shows one week of punnet issue records, one row per employee, and exports them as an Excel
 * sheet. Load replaces the rows and Config and subscribes to each row's Changed stream. Every
 * change message is then forwarded to the message stream until Dispose or the next Load drops
 * those subscriptions. Export builds two header rows and one row per employee as lists of cells,
 * hands them to an Excel filler under the key "rows", and shows a status message for three
 * seconds. The parameterless constructor fills sample rows and a Config but creates no commands
 * and no message stream.
 */
using Microsoft.Win32;
using Punfai.Report.OfficeOpenXml.Fillers;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Yummy.Central;
using Yummy.Client.UI;
using Yummy.List;
using Yummy.Packing.PunnetIssue;
using Yummy.Types;

namespace ZensaRix.Work.PunnetIssue;

public class PissuDayViewModel : NavigationViewModelBase, IDisposable
{
    private readonly IMessageStream messageStream;
    private readonly Organisation organisation;

    public PunnetIssuePayRunConfig Config { get; private set; }
    public ObservableCollection<EmployeePunnetIssueWeek> Data { get; private set; }
    public ListCollectionView DataCV { get; private set; }
    public string StatusMessage { get; private set; }

    /// <summary>
    /// Holds one subscription per row from the last Load; null until the first Load and again after
    /// Dispose.
    /// </summary>
    IEnumerable<IDisposable> subscriptions;

    public DelegateCommand BackCommand { get; private set; }
    public DelegateCommand AddPackerCommand { get; private set; }
    public DelegateCommand ExportCommand { get; private set; }

    /// <summary>
    /// Builds sample content: two employees with one 250g punnet type, an opening, two issue days
    /// and a closing.
    /// </summary>
    public PissuDayViewModel()
    {
        int payRate = 2;
        Data = new ObservableCollection<EmployeePunnetIssueWeek>();
        DataCV = new ListCollectionView(Data);
        // The week containing the date seven days ago, so the sample always shows the previous
        // week; issues fall on days 1 and 4 after its start and the closing on day 6.
        DateTime weekStart = YummyWeek.FromDate(DateTime.Today.AddDays(-7)).Date;
        DateTime issue1 = weekStart.AddDays(1), issue2 = weekStart.AddDays(4), issued = weekStart.AddDays(6);
        int quantity = 0;
        PunnetType pt1 = new PunnetType(3, "250g Lidded", "250G_L", 250, 15, false, 1, null, null, null, null, "Punnet", "Tray", "S");
        var o1 = new PackingPunnet(Guid.NewGuid(), 14999, weekStart, "dev", pt1.PunnetTypeId, quantity, true, true, null);
        PackingPunnet[] opens = new PackingPunnet[] { o1 };
        var li1 = new PackingPunnet(Guid.NewGuid(), 14999, issue1, "dev", pt1.PunnetTypeId, quantity, false, false, null);
        PackingPunnet[] issues1 = new PackingPunnet[] { li1 };
        var li3 = new PackingPunnet(Guid.NewGuid(), 14999, issued, "dev", pt1.PunnetTypeId, quantity, true, false, null);
        PackingPunnet[] closings = new PackingPunnet[] { li3 };
        
        Data.Add(new EmployeePunnetIssueWeek(weekStart, 14999, "Ying Ting Lang", "Con Tractor", 
            new PunnetCountViewModel[] { new PunnetCountViewModel(pt1, opens) },
            new DailyIssueViewModel[]
            {
                new DailyIssueViewModel(issue1, new PunnetCountViewModel[]{new PunnetCountViewModel(pt1, issues1)}),
                new DailyIssueViewModel(issue2, new PunnetCountViewModel[]{new PunnetCountViewModel(pt1, issues1)})
            },
            new PunnetCountViewModel[] { new PunnetCountViewModel(pt1, closings) },
            "devuser","DEV","samplefarm"));
        Data.Add(new EmployeePunnetIssueWeek(weekStart, 14997, "Kang Lang Wang", "Con Tractor",
            new PunnetCountViewModel[] { new PunnetCountViewModel(pt1, opens) },
            new DailyIssueViewModel[]
            {
                new DailyIssueViewModel(issue1, new PunnetCountViewModel[]{new PunnetCountViewModel(pt1, issues1)}),
                new DailyIssueViewModel(issue2, new PunnetCountViewModel[]{new PunnetCountViewModel(pt1, issues1)})
            },
            new PunnetCountViewModel[] { new PunnetCountViewModel(pt1, closings) },
            "devuser","DEV","samplefarm"));
        PunnetIssuePayRunConfig cvm = new PunnetIssuePayRunConfig(weekStart, new PunnetType[] {
            new PunnetType(3, "250g", "250G_L", 250, 15, false, 2, payRate, null, null, false, "Punnet", "Tray", "S")
    }, [], [issue1, issue2]);
        Config = cvm;
    }
    public PissuDayViewModel(IMessageStream stream, Organisation organisation)
    {
        messageStream = stream;
        this.organisation = organisation;

        Data = new ObservableCollection<EmployeePunnetIssueWeek>();
        DataCV = new ListCollectionView(Data);

        BackCommand = new DelegateCommand(ExecuteBack);
        ExportCommand = new DelegateCommand(ExecuteExport);
    }
    void ExecuteBack()
    {
        stateSubject.OnNext(ScreenStates.Done);
    }
    async void ExecuteExport()
    {
        SaveFileDialog dlg = new SaveFileDialog();
        // Needs both organisation and Config to be set, so it depends on the service constructor
        // and a prior Load; the suggested name ends with the week start in dd-MM-yyyy form.
        dlg.FileName = "Report-Punnet Issue-" + organisation.Name + "-Week starting-" + Config.WeekStarting.ToString("dd-MM-yyyy");
        string filename;
        var result = dlg.ShowDialog();
        // ShowDialog returns a nullable bool, and only true continues; false or null both report a
        // cancelled export.
        if (result == true)
        {
            filename = dlg.FileName;
        }
        else
        {
            await SetMessage("Export cancelled");
            return;
        }
        ExcelEnumerableFiller filler = new ExcelEnumerableFiller();
        Dictionary<string, object> data = new Dictionary<string, object>();
        List<object> listOfObjects = new List<object>();

        var hdrs1 = new List<string>();
        
        // Picks which type column in each band carries the band's label, e.g. 3 types gives 1 (the
        // centre), 4 types gives 1 and 1 type gives 0.
        int middle = (Config.PunnetTypes.Length % 2 == 1) ? (Config.PunnetTypes.Length / 2) : (Config.PunnetTypes.Length / 2) - 1;
        // Blank cells over the Id, Name and Contractor columns.
        hdrs1.Add(string.Empty); hdrs1.Add(string.Empty); hdrs1.Add(string.Empty);
        // Each band adds the label before the blank at index middle, giving Length+1 cells, which
        // matches the band in the second header row (one cell per type plus a separator). With 3
        // types the band is blank, "Open", blank, blank, so "Open" sits over the second type.
        for (int i = 0; i < Config.PunnetTypes.Length; i++)
        { 
            if (i == middle) hdrs1.Add("Open");
            hdrs1.Add(string.Empty);
        }
        foreach (var x in Config.DaySet)
        {
            for (int i = 0; i < Config.PunnetTypes.Length; i++)
            {
                // The day label is the short weekday name plus the short date, so it follows the
                // current culture.
                if (i == middle) hdrs1.Add(x.ToString("ddd") + " " + x.ToShortDateString());
                hdrs1.Add(string.Empty);
            }    
        }
        for (int i = 0; i < Config.PunnetTypes.Length; i++)
        {
            if (i == middle) hdrs1.Add("Close");
            hdrs1.Add(string.Empty);
        }
        for (int i = 0; i < Config.PunnetTypes.Length; i++)
        {
            if (i == middle) hdrs1.Add("Packed");
            hdrs1.Add(string.Empty);
        }
        listOfObjects.Add(hdrs1);

        var hdrs2 = new List<string>();
        // The second header row repeats every type's PayslipDesc in each band, each band followed
        // by one blank separator column.
        hdrs2.Add("Id"); hdrs2.Add("Employee name"); hdrs2.Add("Contractor");
        // opening
        for (int i = 0; i < Config.PunnetTypes.Length; i++)
        {
            hdrs2.Add(Config.PunnetTypes[i].PayslipDesc);
        }
        hdrs2.Add(string.Empty);
        // issues
        foreach (var x in Config.DaySet)
        {
            for (int i = 0; i < Config.PunnetTypes.Length; i++)
            {
                hdrs2.Add(Config.PunnetTypes[i].PayslipDesc);
            }
            hdrs2.Add(string.Empty);
        }
        // closing
        for (int i = 0; i < Config.PunnetTypes.Length; i++)
        {
            hdrs2.Add(Config.PunnetTypes[i].PayslipDesc);
        }
        hdrs2.Add(string.Empty);
        // Packed
        for (int i = 0; i < Config.PunnetTypes.Length; i++)
        {
            hdrs2.Add(Config.PunnetTypes[i].PayslipDesc);
        }
        hdrs2.Add(string.Empty);
        listOfObjects.Add(hdrs2);

        
        // Rows are sorted by contractor, then by employee id. Cells come from each row's own
        // Openings, IssueDays and Closings, so they line up with the headers only if every row has
        // one count per configured type in the same order and one issue day per DaySet entry.
        foreach (var item in Data.OrderBy(a => a.ContractorName).ThenBy(b => b.EmployeeId).ToArray())
        {
            var row = new List<object>();
            row.Add(item.EmployeeId);
            row.Add(item.EmployeeName);
            row.Add(item.ContractorName);
            foreach (var o in item.Openings)
                row.Add(o.Count);
            row.Add(string.Empty);
            foreach (var day in item.IssueDays)
            {
                foreach (var o in day.Issues)
                    row.Add(o.Count);
                row.Add(string.Empty);
            }
            foreach (var o in item.Closings)
                row.Add(o.Count);
            row.Add(string.Empty);
            // Packed is the last band, so no separator follows it.
            foreach (var p in item.Packed)
                row.Add(p.Count);
            listOfObjects.Add(row);
        }
        
        data.Add("rows", listOfObjects);
        // Splits the chosen path on either slash to get the file name. Removing that name leaves
        // the folder, e.g. "C:\out\Report" gives the name "Report" and the folder "C:\out\".
        string[] pathParts = filename.Split(['/', '\\']);
        filename = filename.Remove(filename.LastIndexOf(pathParts.Last(), filename.Length - 1), pathParts.Last().Length);
        // The folder and the name with ".xlsx" appended go to the reporting helper, and the path
        // it returns is the one written.
        string file = Punfai.Report.Wpf.WpfReportingService.PrepareOutputFilePath(pathParts.Last() + ".xlsx", filename, null);
        
        // FileMode.Create overwrites an existing file; the stream is closed whether or not the
        // fill succeeds.
        FileStream strm = new FileStream(file, FileMode.Create);
        // No template is passed; the filler writes the "rows" list and reports success as a bool.
        var ok = await filler.FillAsync(null, data, strm);
        strm.Flush();
        strm.Close();
        strm.Dispose();
        if (ok)
        {
            await SetMessage("Successfully exported");
        }
        else
        {
            await SetMessage("Export failed");
        }
    }
    public void Load(YummyWeek week, PunnetIssuePayRunConfig config, IEnumerable<EmployeePunnetIssueWeek> data, IEnumerable<PunnetType> allPunnets)
    {
        // Drops the previous rows' subscriptions before the rows are replaced, so old items stop
        // forwarding changes.
        if(subscriptions != null)
        {
            foreach (var item in subscriptions)
            {
                item.Dispose();
            }
        }
        Data.Clear();
        Config = config;
        foreach (var item in data)
        {
            Data.Add(item);
        }
        // ToArray subscribes once here; a lazy Select would subscribe again each time Dispose or
        // the next Load enumerated it.
        subscriptions = Data.Select(a => a.Changed.Subscribe(pissuChanged)).ToArray();
        // Only Config needs a notification; Data raises its own collection change events.
        raise();
    }
    private async void pissuChanged(IEnvelope<IYummyEvent> msg)
    {
        // EmployeeId and Quantity are bound at run time, so a body without them or with values not
        // convertible to int throws inside this async void handler.
        dynamic value = msg.TBody;
        int id = value.EmployeeId;
        int qty = value.Quantity;
        // Writes the id, the quantity and then the body, in that order.
        Console.WriteLine("{1} did {2} x {0}", msg.TBody, id, qty);
        // The envelope is forwarded unchanged.
        await messageStream.SendAsync(msg);
    }
    void raise()
    {
        OnPropertyChanged(nameof(Config));
    }
    /// <summary>
    /// Shows the message and clears it again after three seconds.
    /// </summary>
    async Task SetMessage(string message)
    {
        StatusMessage = message;
        OnPropertyChanged(nameof(StatusMessage));
        await Task.Delay(3000);
        StatusMessage = string.Empty;
        OnPropertyChanged(nameof(StatusMessage));
    }
    bool isDisposed = false;
    /// <summary>
    /// Repeated calls do nothing; Data and Config are left as they are.
    /// </summary>
    public void Dispose()
    {
        if (isDisposed)
            return;
        isDisposed = true;
        if(subscriptions != null)
        {
            foreach (var item in subscriptions)
            {
                item?.Dispose();
            }
            subscriptions = null;
        }
    }
}
