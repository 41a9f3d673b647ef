/*
 * Backs an editor for one recorded pick event. LoadEvent copies the record and worker into
 * read-only display properties, loads tray definitions filtered to the worker's division, and
 * selects the one whose unit range holds the record's unit. The edit commands only switch
 * ActionMode, while the text setters parse user input into pending values and keep net and average
 * weight in step through OuterCount. Save rereads the record, validates the pending value for the
 * current mode and sends one update or delete command through the message stream, reporting the
 * outcome in Message. IsWorking disables saving while that runs.
 */
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using Yummy.Client;
using Yummy.Client.DataStore;
using Yummy.Client.Lists;
using Yummy.Client.Picking;
using Yummy.Performance;
using Yummy.Picking;
using Yummy.Types;


namespace ZensaRix.Performance.PerfPage;
public class PickRecordEditVM : BindableBase, IPerfRecordEditor
    {
    /// <summary>
    /// Both stay null until LoadEvent runs, and save reads record, so LoadEvent must come first.
    /// </summary>
    PerfEventRecordDisplay? record;
    IPerfWorker? worker;

    PickRecordWebQuery pickRecordQuery;
    IMessageStream messageStream;

    readonly TrayDefinitionLocalQuery tdefQuery;

    public PickRecordEditVM(PickRecordWebQuery pickRecordQuery, IMessageStream messageStream, TrayDefinitionLocalQuery tdefQuery)
        {
        this.messageStream = messageStream;
        this.pickRecordQuery = pickRecordQuery;
        this.tdefQuery = tdefQuery;

        // create commands
        this.CancelEditCommand = new DelegateCommand(executeCancelEdit);
        this.DeleteCommand = new DelegateCommand(executePossibleDelete);
        this.ConfirmDeleteCommand = new DelegateCommand<string>(executeConfirmDelete);
        this.EditWeightCommand = new DelegateCommand(executeEditWeight);
        this.EditQuantityCommand = new DelegateCommand(executeEditQuantity);
        this.EditEmployeeIdCommand = new DelegateCommand(executeEditEmployeeId);

        this.EditContainerCommand = new DelegateCommand(executeEditContainer);
        // The Task from save is discarded. canSave keeps the command disabled while IsWorking is
        // true, and save raises CanExecuteChanged on each change of it.
        this.SaveCommand = new DelegateCommand(() => { _ = save(); }, canSave);

        this.newContainers = [];
        // The view over newContainers tracks a current item, which save reads as the chosen target
        // container.
        this.NewContainersCV = new ListCollectionView(newContainers);
        }

    public int EmployeeId { get; private set; }
    public string EmployeeName { get; private set; }
    public string UnitName { get; private set; }
    public DateTime RecordedAt { get; private set; }
    public decimal NetWeight { get; private set; }
    public decimal GrossWeight { get; private set; }
    public decimal OuterCount { get; private set; }
    public decimal? InnerCount { get; private set; }
    public decimal AvgEmptyWeight { get; private set; }
    public decimal AvgOuterWeight { get; private set; }
    public decimal? AvgInnerWeight { get; private set; }
    public string OuterName { get; private set; }
    public string InnerName { get; private set; }
    public bool IsRubbish { get; private set; }

    bool isWorking = false;
    public bool IsWorking
        {
        get => isWorking;
        private set
            {
            isWorking = value;
            RaisePropertyChanged(nameof(IsWorking));
            }
        }

    PickActionMode actionMode = PickActionMode.View;
    public PickActionMode ActionMode
        {
        get => actionMode;
        private set
            {
            actionMode = value;
            RaisePropertyChanged(nameof(ActionMode));
            }
        }

    string message;
    public string Message
        {
        get => message;
        set
            {
            message = value;
            RaisePropertyChanged(nameof(Message));
            }
        }

    string newEmployeeIdText;
    /// <summary>
    /// Setting the text parses it into newEmployeeId and stores a reformatted copy, so the box
    /// shows the parsed value rather than what was typed.
    /// </summary>
    public string NewEmployeeIdText
        {
        get => newEmployeeIdText;
        set
            {
            setNewEmployeeId(value);
            }
        }

    string newNetWeightText;
    public string NewNetWeightText
        {
        get => newNetWeightText;
        set
            {
            setNewNetWeight(value);
            }
        }

    string newAvgWeightText;
    public string NewAvgWeightText
        {
        get => newAvgWeightText;
        set
            {
            setNewAvgWeight(value);
            }
        }

    /// <summary>
    /// Pending edit values. null means the last input did not parse, which save reports as an error
    /// for the matching mode.
    /// </summary>
    int? newEmployeeId = null;
    decimal? newNetWeight = null;
    decimal? newAvgWeight = null;

    List<TrayDefinition> trayDefinitions;
    public ObservableCollection<TrayDefinition> newContainers;
    public ListCollectionView NewContainersCV { get; private set; }

    public DelegateCommand CancelEditCommand { get; private set; }
    public DelegateCommand SaveCommand { get; private set; }

    public DelegateCommand DeleteCommand { get; private set;}
    public DelegateCommand<string> ConfirmDeleteCommand { get; private set; }

    public DelegateCommand EditWeightCommand { get; private set; }
    public DelegateCommand EditQuantityCommand { get; private set; }
    public DelegateCommand EditEmployeeIdCommand { get; private set; }
    public DelegateCommand EditBlockCommand { get; private set; }
    public DelegateCommand EditContainerCommand { get; private set; }

    void executePossibleDelete()
        {
        ActionMode = PickActionMode.ConfirmDelete;
        }
    /// <summary>
    /// Only the argument "delete" while in ConfirmDelete mode sends the delete, and any other
    /// argument cancels. Either way the mode returns to View afterwards, so save still sees
    /// ConfirmDelete while it runs.
    /// </summary>
    async void executeConfirmDelete(string arg)
        {
        if(arg == "delete" && ActionMode == PickActionMode.ConfirmDelete)
            {
            await save();
            }

        ActionMode = PickActionMode.View;
        }
    void executeEditWeight()
        {
        ActionMode = PickActionMode.EditWeight;
        }
    void executeEditEmployeeId()
        {
        ActionMode = PickActionMode.EditEmployeeId;
        }

    void executeEditQuantity()
        {
        ActionMode = PickActionMode.EditCount;
        }
    void executeEditContainer()
        {
        ActionMode = PickActionMode.EditContainerType;
        }
    void executeCancelEdit()
        {
        ActionMode = PickActionMode.View;
        }
    bool canSave()
        {
        return !IsWorking;
        }
    public async Task LoadEvent(PerfEventRecordDisplay record, IPerfWorker worker)
        {
        this.record = record;
        this.worker = worker;

        EmployeeName = worker.EmployeeName;
        EmployeeId = worker.EmployeeId;
        UnitName = record.UnitName;
        RecordedAt = record.RecordedAt;
        NetWeight = record.Thing1Quantity ?? 0M;
        OuterCount = record.Thing2Quantity ?? 0M;
        InnerCount = record.Thing3Quantity;
        // Average outer weight is net over outer count, e.g. 30 over 12 gives 2.5. A null or zero
        // count gives 0 instead of dividing.
        AvgOuterWeight = (record.Thing2Quantity ?? 0M) == 0 ? 0 : (record.Thing1Quantity ?? 0M) / (record.Thing2Quantity ?? 0M);
        OuterName = record.Thing2Name;

        // Display fields are announced before the tray definitions load, so they show while the
        // await runs.
        raise();

        string? div = worker.GetSession().DivisionCode;
        int unitId = record.Unit.UnitId;

        // load list(s) for editing
        await loadLists();

        // redisplay container types
        newContainers.Clear();

        // trayDefinitions is filled by loadLists above and must be ready before this filter reads
        // it. Definitions for the session's division are kept, plus those with no division code.
        foreach(var item in trayDefinitions.Where(a => a.DivisionCode == div || a.DivisionCode is null ))
            {
            newContainers.Add(item);
            }

        // Picks the definition whose inclusive unit range holds the record's unit, e.g. unit 150
        // in a range of 100 to 199. With no match currentTdef is null.
        TrayDefinition? currentTdef = newContainers
            .FirstOrDefault(a => a.RangeStart <= unitId && unitId <= a.RangeEnd);

        NewContainersCV.MoveCurrentTo(currentTdef);

        }
    /// <summary>
    /// Only re-raises change notifications and resets no stored values.
    /// </summary>
    public void Clear()
        {
        raise();
        }
    async Task loadLists()
        {
        var tdefs = await tdefQuery.GetAllAsync();
        trayDefinitions = new List<TrayDefinition>(tdefs);
        }
    void raise()
        {
        RaisePropertyChanged(nameof(EmployeeId));
        RaisePropertyChanged(nameof(EmployeeName));
        RaisePropertyChanged(nameof(UnitName));
        RaisePropertyChanged(nameof(RecordedAt));
        RaisePropertyChanged(nameof(NetWeight));
        RaisePropertyChanged(nameof(OuterCount));
        RaisePropertyChanged(nameof(InnerCount));
        RaisePropertyChanged(nameof(AvgOuterWeight));
        RaisePropertyChanged(nameof(OuterName));
        RaisePropertyChanged(nameof(InnerName));
        RaisePropertyChanged(nameof(AvgInnerWeight));
        RaisePropertyChanged(nameof(AvgEmptyWeight));
        RaisePropertyChanged(nameof(GrossWeight));

        // The three text properties are notified too, so bound boxes pick up the reformatted text,
        // e.g. "12.5" becomes "12.50".
        RaisePropertyChanged(nameof(NewEmployeeIdText));
        RaisePropertyChanged(nameof(NewNetWeightText));
        RaisePropertyChanged(nameof(NewAvgWeightText));
        }
    async Task save()
        {
        Message = "saving...";
        // IsWorking goes true before the await and false at the end, with CanExecuteChanged raised
        // each time, so Save is greyed out meanwhile.
        IsWorking = true;
        SaveCommand.RaiseCanExecuteChanged();

        // The record is fetched fresh, so the commands use its current PickRecordGuid and
        // EmptyWeight.
        var currentRecord = await pickRecordQuery.GetOne(record.Record.RecordId);

        // The checks run in order and the first that applies wins: a failed fetch, then a missing
        // employee ID or weight for those modes, then no container selected, then a container
        // whose RangeStart equals the record's current UnitId, meaning no change. null means every
        // check passed.
        string? messageToDisplay =
                !currentRecord.Success ? currentRecord.Message :
                ActionMode == PickActionMode.EditEmployeeId
                    && !this.newEmployeeId.HasValue ? "error: check the new employee ID" :
                ActionMode == PickActionMode.EditWeight
                    && !this.newNetWeight.HasValue ? "error: check the new weight" :
                ActionMode == PickActionMode.EditContainerType
                    && NewContainersCV.CurrentItem is not TrayDefinition ? "error: select a target container" :
                ActionMode == PickActionMode.EditContainerType
                    && (NewContainersCV.CurrentItem as TrayDefinition)?.RangeStart == currentRecord.Result?.UnitId ? "error: select a new container" :
                null;

        // Each mode sends one command with a fresh Guid, and the mode decides which one. A failed
        // response shows the response message.
        if (currentRecord.Success && messageToDisplay is null)
            {
            // which kind of edit?
            if (ActionMode == PickActionMode.ConfirmDelete)
                {
                var command = new ClientDeletePickRecordCommand(Guid.NewGuid(), currentRecord.Result.PickRecordGuid);
                ResultMessage response = await messageStream.SendAsync(command);

                Message = response! .Success ? "Deleted": response.Message;
                }
            else if (ActionMode == PickActionMode.EditEmployeeId)
                {
                // just employee
                var command = new UpdatePickRecordEmployeeCommand(Guid.NewGuid(), currentRecord.Result.PickRecordGuid, (int) this.newEmployeeId);
                ResultMessage response = await messageStream.SendAsync(command);

                Message = response! .Success ? "Saved" : response.Message;
                }
            else if (ActionMode == PickActionMode.EditWeight)
                {
                // just weight
                var command = new UpdatePickRecordWeightCommand(Guid.NewGuid(), currentRecord.Result.PickRecordGuid, (float)(decimal) this.newNetWeight!, (float) currentRecord.Result.EmptyWeight);
                // The weight is sent as a float, together with the record's stored empty weight.
                ResultMessage response = await messageStream.SendAsync(command);

                Message = response! .Success ? "Saved" : response.Message;
                }
            else if (ActionMode == PickActionMode.EditContainerType)
                {
                //  update container type
                int newTdefUnitCode = (NewContainersCV.CurrentItem as TrayDefinition)!.RangeStart;
                // The new container is identified by the RangeStart of the selected definition,
                // the same value the check above compares with UnitId.
                var command = new UpdatePickRecordContainerTypeCommand(Guid.NewGuid(), currentRecord.Result.PickRecordGuid, newTdefUnitCode);
                ResultMessage response = await messageStream.SendAsync(command);

                Message = response! .Success ? "Saved" : response.Message;
                }
            }
        else
            {
            // A failed fetch shows its own message, and otherwise the validation error is shown.
            Message = currentRecord.Success ? messageToDisplay : currentRecord.Message;
            }

        IsWorking = false;
        SaveCommand.RaiseCanExecuteChanged();
        }
    void setNewEmployeeId(string semployeeId)
        {
        // A negative entry is flipped, so "-42" stores 42. Text that is not an integer clears both
        // the value and the box.
        if (int.TryParse(semployeeId, out var id))
            {
            if(id < 0)
                {
                newEmployeeId = -id;
                }
            else
                {
                newEmployeeId = id;
                }
            }
        else
            {
            newEmployeeId = null;
            }

        // The text is rebuilt from the parsed number, so "007" shows as "7".
        this.newEmployeeIdText = newEmployeeId.HasValue ? newEmployeeId.Value.ToString("0") : "";
        raise();
        }
    void setNewNetWeight(string sweight)
        {
        if (decimal.TryParse(sweight, out var weight))
            {
            newNetWeight = weight;
            // Typing a net weight recomputes the average as net divided by OuterCount, e.g. 30.00
            // over 12 outers gives 2.500. With OuterCount 0 the average is 0. Only the decimal
            // overload is called here, so the two setters do not recurse.
            setNewAvgWeight(OuterCount == 0 ? 0M : newNetWeight.Value / OuterCount);
            }
        else
            {
            // Unparsed net input clears only the net, and the average keeps its last value.
            newNetWeight = null;
            }
        this.newNetWeightText = newNetWeight.HasValue ? newNetWeight.Value.ToString("0.00") : "";
        raise();
        }
    /// <summary>
    /// Typing an average recomputes net as average times OuterCount, e.g. 2.5 over 12 gives 30.00,
    /// and the average text shows three decimals, 2.500.
    /// </summary>
    void setNewAvgWeight(string sweight)
        {
        if (decimal.TryParse(sweight, out var weight))
            {
            newAvgWeight = weight;
            setNewNetWeight(newAvgWeight.Value * OuterCount);
            }
        else
            {
            // Unparsed average input clears only the average, and the last net weight is kept.
            newAvgWeight = null;
            }
        this.newAvgWeightText = newAvgWeight.HasValue ? newAvgWeight.Value.ToString("0.000") : "";
        raise();
        }
    /// <summary>
    /// The decimal overloads only store the value and its text. They raise no notifications and
    /// call no other setter, so the string setters call raise once at the end.
    /// </summary>
    void setNewNetWeight(decimal weight)
        {
        newNetWeight = weight;
        this.newNetWeightText = newNetWeight.HasValue ? newNetWeight.Value.ToString("0.00") : "";
        }
    void setNewAvgWeight(decimal weight)
        {
        newAvgWeight = weight;
        this.newAvgWeightText = newAvgWeight.HasValue ? newAvgWeight.Value.ToString("0.000") : "";
        }

    }
