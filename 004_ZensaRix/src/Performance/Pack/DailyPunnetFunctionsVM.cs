/*
 * A WPF view model that shows, for one work session, each packer's punnet balances (openings,
 * issues, closings and packed counts per punnet type) and acts on them. LoadSession must run
 * first: it clears old state, sets the session that every command checks, builds PunnetSet from
 * the punnet types present in the balances, fills Data and subscribes to each row's Changed stream
 * so row edits reach the message stream through pissuChanged. Roll-over, bulk absent, remove and
 * add go out as commands or events through the message stream. Quit and absent are delegated to
 * the selected row. IsWorking gates the commands through CanClickButton, and raise() makes the
 * buttons re-check it. Changing the current row rebuilds rows so the template selector can swap
 * read and edit templates. ExecuteExport writes the loaded rows to an Excel file and opens it.
 */
using Dapplo.Microsoft.Extensions.Hosting.Wpf;
using Prism.Commands;
using Punfai.Report;
using Punfai.Report.OfficeOpenXml.Fillers;
using Punfai.Report.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ZensaRix.App;
using ZensaRix.Shell.UICore;
using Yummy.App;
using Yummy.Employees;
using Yummy.Packing;
using Yummy.Performance;
using Yummy.Types;
using System.Xml.Linq;
using Yummy.List;
using Yummy.Packing.PunnetIssue;
using ZensaRix.Shell;

namespace ZensaRix.Performance.Pack
{
    public class DailyPunnetFunctionsVM : BindableBase, ISessionAction
    {


        // server-like dependencies
        private readonly FarmAppSettings farmApp;
        private readonly IMessageStream messageStream;
        private readonly IPunnetIssueQuery punnetQuery;
        private readonly IPunnetTypeQuery punnetTypeQuery;
        private readonly IEmployeeQuery employeeQuery;

        private bool isWorking = false;

        // messages
        private string statusMessage;

        private string leftMessage;
        private string rightMessage;

        // form related
        private bool isPackerSelected;
        private string newPackerIdText;

        /// <summary>
        /// One subscription per row, made in LoadSession and disposed at the start of the next
        /// load.
        /// </summary>
        private IEnumerable<IDisposable> subscriptions;
        /// <summary>
        /// Every punnet type, refreshed by LoadLists on each load; LoadSession filters it down to
        /// punnetSet.
        /// </summary>
        private List<PunnetType> allPunnetTypes;
        private List<IPerfWorker> packperfs;
        private ISessionStats session;
        /// <summary>
        /// Punnet types found in the loaded balances, in the same order as PunnetSet; the export
        /// header columns follow this order.
        /// </summary>
        private PunnetType[] punnetSet;
        /// <summary>
        /// Quit confirmation state: 0 means the next quit click only runs QuitTest, and 1 means the
        /// next click commits the quit.
        /// </summary>
        private int quitCount;
        /// <summary>
        /// The row that was current before the latest selection change. It is captured in
        /// CurrentChanging so DataCV_CurrentChanged can rebuild it back into the read template.
        /// </summary>
        private PackerPunnetIssueDay previousCurrent;
        /// <summary>
        /// True while rows are removed and re-inserted. The current-item events raised by that
        /// rebuild then neither overwrite previousCurrent nor start another rebuild.
        /// </summary>
        private bool rebuildingRows;

        public DailyPunnetFunctionsVM(
            FarmAppSettings farmApp,
            IMessageStream messageStream,
            IPunnetIssueQuery punnetQuery,
            IPunnetTypeQuery punnetTypeQuery,
            IEmployeeQuery employeeQuery
            )
        {

            this.farmApp = farmApp;
            this.messageStream = messageStream;
            this.punnetQuery = punnetQuery;
            this.punnetTypeQuery = punnetTypeQuery;
            this.employeeQuery = employeeQuery;

            Data = new ObservableCollection<PackerPunnetIssueDay>();
            DataCV = new ListCollectionView(Data);
            // Records the outgoing current row before the switch; CurrentChanged only sees the new
            // one.
            DataCV.CurrentChanging += (s, e) => { if (!rebuildingRows) previousCurrent = DataCV.CurrentItem as PackerPunnetIssueDay; };
            DataCV.CurrentChanged += this.DataCV_CurrentChanged;

            PunnetSet = new ObservableCollection<PunnetType>();
            // Every command except export is disabled while IsWorking is true.
            RollOverHardCommand = new DelegateCommand(ExecuteRollOverHard, CanClickButton);
            BulkAbsentCommand = new DelegateCommand(ExecuteBulkAbsent, CanClickButton);
            MakePackerQuitCommand = new DelegateCommand(ExecuteQuit, CanClickButton);
            MarkAsAbsentCommand = new DelegateCommand(ExecuteAbsent, CanClickButton);
            RemoveCommand = new DelegateCommand(ExecuteRemove, CanClickButton);
            AddCommand = new DelegateCommand(ExecuteAdd, CanClickButton);
            ExportCommand = new DelegateCommand(ExecuteExport);
        }

        public string Title
        {
            get
            {
                return "Balances";
            }
        }

        public bool IsWorking
        {
            get { return isWorking; }
            set
            {
                isWorking = value;
                RaisePropertyChanged(nameof(IsWorking));
            }
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                statusMessage = value;
                RaisePropertyChanged(nameof(StatusMessage));
            }
        }

        public string LeftMessage
        {
            get { return leftMessage; }
            set
            {
                leftMessage = value;
                RaisePropertyChanged(nameof(LeftMessage));
            }
        }

        public string RightMessage
        {
            get { return rightMessage; }
            set
            {
                rightMessage = value;
                RaisePropertyChanged(nameof(RightMessage));
            }
        }

        public bool IsPackerSelected
        {
            get { return isPackerSelected; }
            set
            {
                isPackerSelected = value;
                RaisePropertyChanged(nameof(IsPackerSelected));
            }
        }

        public string NewPackerIdText
        {
            get { return newPackerIdText; }
            set
            {
                newPackerIdText = value;
                RaisePropertyChanged(nameof(NewPackerIdText));
            }
        }

        // properties
        public ObservableCollection<PackerPunnetIssueDay> Data { get; private set; }
        public ListCollectionView DataCV { get; private set; }
        public ObservableCollection<PunnetType> PunnetSet { get; private set; }

        /// <summary>
        /// Null until LoadSession assigns a session.
        /// </summary>
        public DateTime? WorkDate
        {
            get
            {
                return this.session?.WorkDate;
            }
        }

        // commands
        public DelegateCommand RollOverHardCommand { get; private set; }
        public DelegateCommand BulkAbsentCommand { get; private set; }
        public DelegateCommand MakePackerQuitCommand { get; private set; }
        public DelegateCommand MarkAsAbsentCommand { get; private set; }
        public DelegateCommand RemoveCommand { get; private set; }
        public DelegateCommand AddCommand { get; private set; }
        public DelegateCommand ExportCommand { get; private set; }

        /// <summary>
        /// Sends a roll-over command for the session's date and location, with true as its last
        /// argument. The outcome shows in LeftMessage, and Data is not refreshed, so the user has
        /// to reload to see it.
        /// </summary>
        private async void ExecuteRollOverHard()
        {
            if (this.session == null) return;
            this.IsWorking = true;
            // Re-evaluates CanExecute so the buttons reflect the new IsWorking value.
            this.raise();
            var msg = new Yummy.Packing.PunnetIssue.RollOverBalancesCommand(Guid.NewGuid(), this.session.WorkDate, this.session.LocationId, true);


            LeftMessage = "rolling over...";
            var mesg = await messageStream.SendAsync(msg);
            if (!mesg.Success)
            {
                LeftMessage = mesg.Message;
            }
            else
            {
               LeftMessage = "you must re-load";
            }
        }


        /// <summary>
        /// Asks the server to set balances in bulk for the session's date and location; like
        /// roll-over, the result is only seen after a reload.
        /// </summary>
        private async void ExecuteBulkAbsent()
        {
            if (this.session == null) return;

            this.IsWorking = true;
            this.raise();
            var msg = new Yummy.Packing.PunnetIssue.SetBulkAbsentCommand(Guid.NewGuid(), this.session.WorkDate, this.session.LocationId);

            LeftMessage = "Setting balances...";
            var mesg = await messageStream.SendAsync(msg);
            if (!mesg.Success)
            {
                LeftMessage = mesg.Message;
            }
            else
            {
                LeftMessage = "you must re-load";
            }
        }

        private bool CanClickButton()
        {
            return !this.IsWorking;
        }

        /// <summary>
        /// Two-click quit for the selected packer. The first click runs QuitTest and, if it
        /// succeeds, arms quitCount. The next click runs Quit and disarms it. Example: click 1,
        /// test succeeds, quitCount 1; click 2, Quit runs, quitCount 0. A failed test leaves
        /// quitCount at 0, so the next click tests again.
        /// </summary>
        private async void ExecuteQuit()
        {
            var packer = this.DataCV.CurrentItem as PackerPunnetIssueDay;

            if (this.session == null || packer == null) return;

            this.IsWorking = true;
            this.raise();
            if (quitCount == 0)
            {
                var rm = packer.QuitTest();
                RightMessage = rm.Message;
                if (rm.Success) quitCount++;
            }
            else
            {
                var rm = packer.Quit();
                if (!rm.Success)
                {
                    RightMessage = rm.Message;
                }
                else
                {
                    RightMessage = null;
                }
                // Disarmed whether or not Quit succeeded, so a failed quit needs a new test click.
                quitCount = 0;
            }

            IsWorking = false;
            raise();
        }

        /// <summary>
        /// Marks the selected packer absent through the row itself. A success clears RightMessage;
        /// a failure shows the row's message.
        /// </summary>
        private async void ExecuteAbsent()
        {
            var packer = this.DataCV.CurrentItem as PackerPunnetIssueDay;

            if (this.session == null || packer == null) return;
            this.IsWorking = true;
            this.raise();
            var rm = packer.MarkAsAbsent();
            if (rm.Success)
            {
                RightMessage = null;
            }
            else
            {
                packer.MarkAsAbsent();
                RightMessage = rm.Message;
            }
            IsWorking = false;
            raise();
        }

        private async void ExecuteRemove()
        {
            var packer = this.DataCV.CurrentItem as PackerPunnetIssueDay;

            if (this.session == null || packer == null) return;

            this.IsWorking = true;
            this.raise();
            // Removal is refused while any punnet type still has a positive issued count for this
            // packer.
            if (packer.Issues.Any(a => a.Count > 0))
            {
                RightMessage = "Zero their issued punnets, then I'll do it.";
            }
            else {
                var remove = new Yummy.Packing.PunnetIssue.RemovePackerCommand(Guid.NewGuid(),
                    packer.EmployeeId,
                    this.session.LocationId,
                    this.session.WorkDate);
                RightMessage = "remove...";
                var x = await messageStream.SendAsync(remove);
                if (!x.Success)
                {
                    RightMessage = x.Message;
                }
                else
                {
                    RightMessage = null;
                    Data.Remove(packer);
                    // Clearing the current item leaves no row in the edit template and sets
                    // IsPackerSelected to false, so the row-based commands see no packer.
                    DataCV.MoveCurrentTo(null); // very imp
                }
            }
            IsWorking = false;
            raise();
        }

        /// <summary>
        /// Adds a packer by recording a zero-quantity issue for them. The id text must parse as an
        /// int and match an existing employee. The event is stamped at noon of the work date and
        /// uses the first row's first packed punnet type. The new row only appears after a reload.
        /// </summary>
        private async void ExecuteAdd()
        {
            int packerId;

            if (!int.TryParse(this.NewPackerIdText, out packerId))
            {
                RightMessage = "bad id";
                return;
            }

            var emp = await employeeQuery.GetAsync(packerId);
            if (emp is null) {
                RightMessage = "not found, bad ID.";
                return;
            }


            // The punnet type is taken from an existing row, so nothing is sent when Data is
            // empty.
            if (this.session == null || !Data.Any()) return;


            IsWorking = true;
            raise();

            // Keeps only the date part of WorkDate and sets the time to 12:00.
            var theday = new DateTime(this.session.WorkDate.Year, this.session.WorkDate.Month, this.session.WorkDate.Day, 12, 0, 0);
            var punid = Data.First().Packed[0].PunnetTypeId;
            var pissue = new Yummy.Packing.PunnetIssue.PunnetsIssuedEvent(Guid.NewGuid(), packerId,  theday, punid, 0, this.session.LocationId, null);
            
            RightMessage = "adding...";
            var response = await messageStream.SendAsync(pissue);
            if (response.Success)
            {
                RightMessage = "Reload to see changes";
                DataCV.MoveCurrentTo(null); // very imp
            } else
            {
                RightMessage = response.Message;
            }
            IsWorking = false;
            raise();
        }

        /// <summary>
        /// Exports the loaded rows to an .xlsx file named after the work date as dd-MM-yyyy, then
        /// opens it. Row 1 holds the group labels, row 2 the column headers, and each further row
        /// is one packer.
        /// </summary>
        private async void ExecuteExport()
        {
            if (this.session == null) return;

            var outname = $"Packing balances {session.WorkDate:dd-MM-yyyy}";

            var filler = new ExcelEnumerableFiller();
            var context = new Dictionary<string, object>();
            var data = new List<object>();

            var row1 = new List<string>();

            row1.Add(string.Empty);
            row1.Add(string.Empty);
            row1.Add(string.Empty);

            // Places each group label near the middle of its block. With 5 types, HALF is 2, so
            // the label goes before the third blank and the block is 6 cells wide. With 4 types,
            // HALF is 1, so the label is the second cell of a 5-cell block. With 0 types, HALF is
            // -1 and no label is written.
            var HALF = PunnetSet.Count % 2 == 1 ? PunnetSet.Count / 2 : (PunnetSet.Count / 2) - 1;
            // Each of the four blocks spans PunnetSet.Count + 1 cells. This matches row 2, where
            // each block has one description per type and a blank separator.
            for (int i = 0; i < PunnetSet.Count; i++)
            {
                if (i == HALF) row1.Add("Open");
                row1.Add(string.Empty);
            }
            for (int i = 0; i < PunnetSet.Count; i++)
            {
                if (i == HALF) row1.Add($"Issued {session.WorkDate:ddd}");
                row1.Add(string.Empty);
            }

            for (int i = 0; i < PunnetSet.Count; i++)
            {
                if (i == HALF) row1.Add("Close");
                row1.Add(string.Empty);
            }

            for (int i = 0; i < PunnetSet.Count; i++)
            {
                if (i == HALF) row1.Add("Packed");
                row1.Add(string.Empty);
            }

            data.Add(row1);

            var row2 = new List<string>();
            row2.Add("Id");
            row2.Add("Employee name");
            row2.Add("Contractor");
            // One payslip description per punnet type, repeated for the Open, Issued, Close and
            // Packed blocks.
            for (int i = 0; i < PunnetSet.Count; i++)
            {
                row2.Add(PunnetSet[i].PayslipDesc);
            }
            row2.Add(string.Empty);
            for (int i = 0; i < PunnetSet.Count; i++)
            {
                row2.Add(PunnetSet[i].PayslipDesc);
            }
            row2.Add(string.Empty);
            for (int i = 0; i < PunnetSet.Count; i++)
            {
                row2.Add(PunnetSet[i].PayslipDesc);
            }
            row2.Add(string.Empty);
            for (int i = 0; i < PunnetSet.Count; i++)
            {
                row2.Add(PunnetSet[i].PayslipDesc);
            }
            row2.Add(string.Empty);

            data.Add(row2);


            // Sorted by contractor and then by employee id, whereas Data itself is in employee id
            // order. Cells line up with the header only when Openings, Issues, Closings and Packed
            // each hold one entry per PunnetSet item.
            foreach (var packer in this.Data.OrderBy(a => a.ContractorName).ThenBy(b => b.EmployeeId).ToArray())
            {
                var row = new List<object>();

                row.Add(packer.EmployeeId);
                row.Add(packer.EmployeeName);
                row.Add(packer.ContractorName);
                foreach (var item in packer.Openings)
                {
                    row.Add(item.Count);
                }

                row.Add(string.Empty);
                foreach (var item in packer.Issues)
                {
                    row.Add(item.Count);
                }

                row.Add(string.Empty);
                foreach (var item in packer.Closings)
                {
                    row.Add(item.Count);
                }

                row.Add(string.Empty);
                foreach (var item in packer.Packed)
                {
                    row.Add(item.Count);
                }

                data.Add(row);
            }

            context.Add("rows", data);

            var outputPath = WpfReportingService.PrepareOutputFilePath(outname + ".xlsx", this.farmApp.OutputFolder);
            // FileMode.Create overwrites any existing file at this path.
            FileStream output = new FileStream(outputPath, FileMode.Create);
            // The filler gets no template and reads the rows from the context under the "rows"
            // key.
            bool fillResult = await filler.FillAsync(null ,context, output);

            // The stream is closed before the file is opened, so the written workbook is complete
            // on disk.
            output.Flush();
            output.Close();
            output.Dispose();

            if (fillResult)
            {
                this.StatusMessage = "Balances exported";
                try
                {
                    // UseShellExecute lets the operating system open the .xlsx with its associated
                    // application. A failure to launch is only reported in StatusMessage.
                    var psi = new System.Diagnostics.ProcessStartInfo(outputPath)
                    {
                        UseShellExecute = true
                    };
                    System.Diagnostics.Process.Start(psi);
                }
                catch (Exception theException)
                {
                    this.StatusMessage = theException.Message;
                }
            }
            else
            {
                this.StatusMessage = "Export failed";
            }
        }


        /// <summary>
        /// The template selector picks a row's template when the row is made, so the rows that stop and
        /// start being current are made again to switch between the read and edit templates.
        /// </summary>
        private void DataCV_CurrentChanged(object sender, EventArgs e)
        {
            var ch = this.DataCV.CurrentItem as PackerPunnetIssueDay;
            // Updated even during a rebuild, so the selection flag always matches the current
            // item.
            IsPackerSelected = ch != null;
            // Removing and re-inserting rows changes the current item and raises this handler
            // again; the flag stops that from recursing.
            if (rebuildingRows) return;
            rebuildingRows = true;
            // At most two rows: the old and the new current row. Rows no longer in Data, such as a
            // removed packer, are skipped. Distinct rebuilds a re-selected row only once.
            foreach (var row in new[] { previousCurrent, ch }.Where(r => r != null && Data.Contains(r)).Distinct())
            {
                var index = Data.IndexOf(row);
                Data.RemoveAt(index);
                Data.Insert(index, row);
            }
            // Removing the row from Data can move the current item, so the new selection is
            // restored here.
            DataCV.MoveCurrentTo(ch);
            rebuildingRows = false;
        }

        /// <summary>
        /// Reloads everything for a session. It clears the lists, disposes the old row
        /// subscriptions, reloads punnet types and then assigns the session. Next it fetches the
        /// packing punnets and the previous closings. If the closings fetch fails, an empty list is
        /// used; if the punnets fetch fails, Data stays empty and no subscriptions are made.
        /// </summary>
        public async Task LoadSession(ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords)
        {
            this.IsWorking = true;
            this.Clear();

            if (subscriptions!=null) {
                foreach (var item in subscriptions)
                {
                    item.Dispose();
                }
            }

            StatusMessage = $"Loading punnets balances for {session.SessionDescription} {session.WorkDate:dd/MMM} at {session.LocationName}";

            await this.LoadLists();
            
            this.session = session;

            packperfs = perfRecords.Select(p => p.Perf).ToList();

            var result = await this.punnetQuery.GetPackingPunnetsAsync(session.GetVars());
            var response = await this.punnetQuery.GetPreviousClosingsAsync(session.GetVars());

            if (result.SuccessWithValue)
            {
                var balances = result.Result;
                var prevcloses = response.SuccessWithValue ? response.Result.ToList() : new List<PackingPunnet>();

                // Only punnet types that appear in the balances are kept, ordered by weight and
                // then by payslip description.
                this.punnetSet = allPunnetTypes
                    .Where(pun => balances.Any(a => a.PunnetTypeId == pun.PunnetTypeId))
                    .OrderBy(pun => pun.Weight)
                    .ThenBy(pun => pun.PayslipDesc)
                    .ToArray();
                foreach (var item in this.punnetSet)
                {
                    this.PunnetSet.Add(item);
                }

                // The current user, station, org code and location are passed in for the rows to
                // use.
                foreach (var item in PackerPunnetIssueDay.FromEvents(punnetSet, balances, prevcloses, packperfs, farmApp.YummyUser.Username, farmApp.StationName, farmApp.Org.Code , session.LocationId).OrderBy(a => a.EmployeeId))
                {
                    Data.Add(item);
                }


                // ToArray subscribes immediately; a lazy Select would subscribe only when
                // enumerated, again on each enumeration.
                subscriptions = Data.Select(a =>   a.Changed.Subscribe(pissuChanged)).ToArray();
            }

            StatusMessage = $"{Data.Count} packers found";
            this.IsWorking = false;
            this.raise();
        }


        /// <summary>
        /// handler for events changed on the eventstore
        /// </summary>
        /// <param name="msg"></param>
        private async void pissuChanged(IEnvelope<IYummyEvent> msg)
        {
            int employeeId;
            int qty;
            switch (msg.TBody)
            {
                case Yummy.Packing.PunnetIssue.PunnetBalanceOpenedEvent ev:
                    employeeId = ev.EmployeeId;
                    qty = ev.Quantity;
                    await this.messageStream.SendAsync((IEnvelope<Yummy.Packing.PunnetIssue.PunnetBalanceOpenedEvent>)msg); break;
                case Yummy.Packing.PunnetIssue.PunnetsIssuedEvent ev:
                    employeeId = ev.EmployeeId;
                    qty = ev.Quantity;
                    await this.messageStream.SendAsync((IEnvelope<Yummy.Packing.PunnetIssue.PunnetsIssuedEvent>)msg); break;
                case Yummy.Packing.PunnetIssue.PunnetBalanceClosedEvent ev:
                    employeeId = ev.EmployeeId;
                    qty = ev.Quantity;
                    await this.messageStream.SendAsync((IEnvelope<Yummy.Packing.PunnetIssue.PunnetBalanceClosedEvent>)msg); break;
                default: throw new Exception("pissuChanged impossible unexpected error");
            }

            // Placeholders are reordered: the employee id prints first, then the quantity, then
            // the event body.
            Console.WriteLine("{1} did {2} x {0}", msg.TBody, employeeId, qty);
        }

        private async Task LoadLists()
        {
            var a = await this.punnetTypeQuery.GetAllAsync();
            allPunnetTypes = new List<PunnetType>(a);
        }

        /// <summary>
        /// Resets the lists, messages and quit confirmation. The session, subscriptions and
        /// IsWorking are left as they are.
        /// </summary>
        public void Clear()
        {
            Data.Clear();
            PunnetSet.Clear();

            StatusMessage = null;
            LeftMessage = null;
            RightMessage = null;
            NewPackerIdText = null;
            quitCount = 0;
        }

        /// <summary>
        /// Re-notifies WorkDate and re-checks CanExecute for the six gated commands; ExportCommand
        /// has no condition, so it is left out.
        /// </summary>
        private void raise()
        {
            RaisePropertyChanged(nameof(this.WorkDate));
            RollOverHardCommand.RaiseCanExecuteChanged();
            BulkAbsentCommand.RaiseCanExecuteChanged();
            MakePackerQuitCommand.RaiseCanExecuteChanged();
            MarkAsAbsentCommand.RaiseCanExecuteChanged();
            RemoveCommand.RaiseCanExecuteChanged();
            AddCommand.RaiseCanExecuteChanged();
        }
    }
}
