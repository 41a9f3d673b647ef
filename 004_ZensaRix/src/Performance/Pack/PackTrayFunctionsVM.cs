/*
 * View model for inspecting and correcting one packing session's tray scans. LoadSession clears
 * earlier state, loads punnet types, fetches one day of trays and groups them into ScanSummaries.
 * Picking a summary sets the target type and mode, and the swap and delete commands then send a
 * command over the message stream for that summary's scan time. IsWorking is set around each load
 * or send and gates both commands through CanExecute. raise() pushes the derived properties and
 * the command state to the view.
 */
using System.Collections.ObjectModel;
using ZensaRix.Shell;
using Yummy.App;
using Yummy.List;
using Yummy.Performance;
using ISessionAction = ZensaRix.Shell.ISessionAction;
using PunnetType = Yummy.List.PunnetType;

namespace ZensaRix.Performance.Pack;

public class PackTrayFunctionsVM : Yummy.Types.BindableBase, ISessionAction
{
    /// <summary>
    /// Controls what the view shows for the chosen summary: nothing, the selection, the edit panel
    /// or the delete confirmation.
    /// </summary>
    public enum SummaryModeType { None, Selected, Editing, Deleting };

    private readonly FarmAppSettings farmApp;
    private readonly Yummy.Types.IMessageStream messageStream;
    private readonly Yummy.Packing.ITrayPackingQuery trayQuery;
    private readonly Yummy.List.IPunnetTypeQuery punnetTypeQuery;
    private bool isWorking;
    private string? statusMessage;
    private SummaryModeType summaryMode;
    private Yummy.Packing.PackedScanSummary? selectedSummary;

    public PackTrayFunctionsVM(FarmAppSettings farmApp, Yummy.Types.IMessageStream messageStream, Yummy.Packing.ITrayPackingQuery trayQuery, Yummy.List.IPunnetTypeQuery punnetTypeQuery)
    {
        this.farmApp = farmApp;
        this.messageStream = messageStream;
        this.trayQuery = trayQuery;
        this.punnetTypeQuery = punnetTypeQuery;
        PunnetSet = new ObservableCollection<PunnetType>();
        ExportCommand = new Prism.Commands.DelegateCommand(ExecuteExport);
        EditScanCommand = new Prism.Commands.DelegateCommand<string>(ExecuteEditScan);
        DeleteScansAtTimeCommand = new Prism.Commands.DelegateCommand(ExecuteDeleteAtTime, CanExecute);
        SwapTrayTypeCommand = new Prism.Commands.DelegateCommand(ExecuteSwap, CanExecute);
    }

    public ObservableCollection<Yummy.Packing.PackedScanSummary> ScanSummaries { get; private set; } = new();
    public string Title => "scanning";
    public bool IsWorking
    {
        get { return isWorking; }
        set { isWorking = value; this.RaisePropertyChanged(); }
    }
    public string? StatusMessage
    {
        get { return statusMessage; }
        set { statusMessage = value; this.RaisePropertyChanged(); }
    }
    public SummaryModeType SummaryMode
    {
        get { return summaryMode; }
        // Every mode change goes through raise(), which also refreshes IsSummarySelected,
        // SelectedSummary and both commands' CanExecute.
        set
        {
            summaryMode = value;
            raise();
        }
    }
    public Yummy.Packing.PackedScanSummary? SelectedSummary
    {
        get { return selectedSummary; }
        set
        {
            selectedSummary = value;
            // The summary's description is matched against PunnetSet, which holds only
            // non-archived types, so TargetPunnetType is null when the scanned type is archived or
            // unknown.
            TargetPunnetType = PunnetSet.FirstOrDefault(a => a.Description == selectedSummary?.PunnetType);
            this.RaisePropertyChanged(nameof(TargetPunnetType));
            SummaryMode = value == null ? SummaryModeType.None : SummaryModeType.Selected;
        }
    }
    public bool IsSummarySelected => SelectedSummary != null;
    public PunnetType? TargetPunnetType { get; set; }
    public ObservableCollection<PunnetType> PunnetSet { get; private set; }

    public DateTime? WorkDate => session?.WorkDate;

    public Prism.Commands.DelegateCommand<string> EditScanCommand { get; private set; }
    public Prism.Commands.DelegateCommand DeleteScansAtTimeCommand { get; private set; }
    public Prism.Commands.DelegateCommand SwapTrayTypeCommand { get; private set; }
    public Prism.Commands.DelegateCommand ExportCommand { get; private set; }

    /// <summary>
    /// Maps the view's argument to a mode: "delete" gives Deleting, "edit" gives Editing, and any
    /// other string, null included, gives Selected.
    /// </summary>
    private void ExecuteEditScan(string arg)
    {
        SummaryMode = arg switch
        {
            "delete" => SummaryModeType.Deleting,
            "edit" => SummaryModeType.Editing,
            _ => SummaryModeType.Selected
        };
    }
    private async void ExecuteSwap()
    {
        if (SelectedSummary == null) return;

        // The source id comes from allPunnetTypes, which keeps archived types, so a scan of an
        // archived type can still be swapped away; a missing source id or target type ends the
        // method with no message.
        int? fromPunnetId = allPunnetTypes.FirstOrDefault(a => a.Description == SelectedSummary.PunnetType)?.PunnetTypeId;
        if (fromPunnetId == null) return;
        if (TargetPunnetType == null) return;

        // Each send gets a fresh Guid, and the trays are identified by their source type and the
        // summary's PackedAt time.
        var cmd = new Yummy.Packing.TrayPacking.SwapPackedTrayTypeCommand(Guid.NewGuid(),  fromPunnetId.Value, TargetPunnetType.PunnetTypeId, SelectedSummary.PackedAt);

        StatusMessage = "swapping...";
        // IsWorking's setter does not refresh the commands, so raise() follows it to disable both
        // while the send is pending.
        IsWorking = true; raise();
        var result = await messageStream.SendAsync(cmd);
        // The summaries are not refreshed here, so on success the message asks for a reload and
        // the mode drops to None; on failure the result's message is shown and the mode is kept.
        if (result.Success) {
            StatusMessage = "Success. Please reload the page.";
            SummaryMode = SummaryModeType.None;
        }
        else StatusMessage = result.Message;
        IsWorking = false; raise();
    }
    /// <summary>
    /// Shared guard for the delete and swap commands, which are disabled while a load or send is in
    /// progress.
    /// </summary>
    private bool CanExecute() { return !IsWorking; }
    private async void ExecuteDeleteAtTime()
    {
        if (SelectedSummary == null) return;
        
        // Uses the same lookup as the swap, archived types included, and an unmatched description
        // ends the method silently.
        int? punnetId = allPunnetTypes.FirstOrDefault(a => a.Description == SelectedSummary.PunnetType)?.PunnetTypeId;
        if (punnetId == null) return;

        var cmd = new Yummy.Packing.TrayPacking.DeletePackedTraysCommand(Guid.NewGuid(), SelectedSummary.PackedAt, punnetId.Value);
        
        StatusMessage = "deleting...";
        IsWorking = true; raise();
        var result = await messageStream.SendAsync(cmd);
        if (result.Success) {
            StatusMessage = "Success. Please reload the page.";
            SummaryMode = SummaryModeType.None;
        }
        else StatusMessage = result.Message;
        IsWorking = false; raise();
    }
    
    private async void ExecuteExport()
    {
    }


    private IEnumerable<IDisposable>? subscriptions;
    /// <summary>
    /// Holds every type, archived included, for id lookups and summarising, while PunnetSet gets
    /// only the active ones for picking a target.
    /// </summary>
    private List<PunnetType> allPunnetTypes = new();

    public async Task LoadSession(Yummy.Performance.ISessionStats session, IEnumerable<PerfWorkerPay> perfRecords)
    {
        IsWorking = true;
        // Clear empties PunnetSet before LoadLists refills it, so loading another session does not
        // duplicate the types.
        Clear();
        if (subscriptions != null) foreach (var s in subscriptions) s.Dispose();
        
        StatusMessage = $"Loading tray scans for {session.SessionDescription} {session.WorkDate:dd/MMM} at {session.LocationName}";
        await LoadLists();
        
        var sessionDate = session.GetVars().WorkDate;
        // Stored before the queries so that WorkDate reflects the new session when raise() runs.
        this.session = session;
        var results = await trayQuery.GetDoubleScansAsync(sessionDate, sessionDate.AddDays(1));
        
        // Both queries cover the span from the session date to one day later.
        var sessionTrays = await trayQuery.GetPeriodAsync(sessionDate, sessionDate.AddDays(1));
        if (sessionTrays.SuccessWithValue)
        {
            var trays = sessionTrays.Result;
            // Summarise is given allPunnetTypes, archived types included, rather than the filtered
            // PunnetSet.
            var summaries = Yummy.Packing.PackedScanSummary.Summarise(trays, allPunnetTypes);
            foreach (var summmary in summaries) ScanSummaries.Add(summmary);
            StatusMessage = $"{trays.Count()} trays scanned";
        }
        else StatusMessage = "error: " + sessionTrays.Message;
        
        raise();
        IsWorking = false;
    }
    
    Yummy.Performance.ISessionStats? session;

    Yummy.List.PunnetType[]? punnetSet;
    
    private async Task LoadLists()
    {
        var punnetTypes = await punnetTypeQuery.GetAllAsync();
        allPunnetTypes = new List<PunnetType>(punnetTypes);
        // Any Archived value other than true counts as active.
        foreach (var j in allPunnetTypes.Where(a => a.Archived != true)) PunnetSet.Add(j);
    }
    public void Clear()
    {
        ScanSummaries.Clear();
        PunnetSet.Clear();
        StatusMessage = null;
        TargetPunnetType = null;
        // The selection is reset last, and its setter moves the mode to None, which raises the
        // change to the view.
        SelectedSummary = null;
    }
    /// <summary>
    /// Re-raises the properties that depend on other state and re-checks both guarded commands, so
    /// call it after changing IsWorking, the selection or the session.
    /// </summary>
    private void raise()
    {
        this.RaisePropertyChanged(nameof(WorkDate));
        this.RaisePropertyChanged(nameof(SummaryMode));
        this.RaisePropertyChanged(nameof(IsSummarySelected));
        this.RaisePropertyChanged(nameof(SelectedSummary));
        this.RaisePropertyChanged(nameof(WorkDate));
        DeleteScansAtTimeCommand.RaiseCanExecuteChanged();
        SwapTrayTypeCommand.RaiseCanExecuteChanged();
    }
}
