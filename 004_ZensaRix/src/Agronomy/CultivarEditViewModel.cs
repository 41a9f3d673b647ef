/*
 * Wraps one Cultivar as an editable, bindable form. The constructor copies the cultivar's fields
 * into properties that raise change notifications. ToInstance builds a new Cultivar from the
 * current values, and RecoverFromBackup restores them from the base class backup. The division is
 * held as an object taken from the view model's own copy of the division list and is turned back
 * into its code when saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Yummy.List;
using ZensaRix.Setup;

namespace ZensaRix.Agronomy;

public class CultivarEditViewModel : SetupEditVMBase<Cultivar>
{
    private Guid cultivarGuid;
    private int cultivarId;
    private string? description;
    private string? notes;
    private Division? division;
    private string? freshProduceCode;
    private bool? archived;

    public override int EntityIdDisplay => cultivarId;
    public override string? EntityTitle => description;


    /// <summary>
    /// Divisions must be filled before Division is looked up, because the lookup searches that
    /// copy. SingleOrDefault throws if two divisions share the cultivar's code, and an unmatched or
    /// null code leaves Division null. Notes is filled from the cultivar's Name.
    /// </summary>
    public CultivarEditViewModel(Cultivar cultivar, IEnumerable<Division> divisions, bool isBlank) : base(true, isBlank, false)
    {
        Archived = cultivar.Archived;
        CultivarGuid = cultivar.CultivarGuid;
        CultivarId = cultivar.CultivarId;
        Description = cultivar.Description;
        Divisions = new (divisions);
        Division = Divisions.SingleOrDefault(a => a.DivisionCode == cultivar.DivisionCode);
        FreshProduceCode = cultivar.Code;
        Notes = cultivar.Name;
    }

    public Guid CultivarGuid
    {
        get => cultivarGuid;
        private set
        {
            cultivarGuid = value;
            OnPropertyChanged(nameof(CultivarGuid));
        }
    }

    public int CultivarId
    {
        get => cultivarId;
        private set
        {
            cultivarId = value;
            OnPropertyChanged(nameof(CultivarId));
        }
    }

    public string? Description
    {
        get => description;
        set
        {
            description = value;
            OnPropertyChanged(nameof(Description));
            // EntityTitle returns description, so both properties notify, and the save command
            // re-checks CanSaveChanges.
            OnPropertyChanged(nameof(EntityTitle));
            SaveCommand.RaiseCanExecuteChanged();
        }
    }

    public string? Notes
    {
        get => notes;
        set
        {
            notes = value;
            OnPropertyChanged(nameof(Notes));
        }
    }

    public Division? Division
    {
        get => division;
        set
        {
            division = value;
            OnPropertyChanged(nameof(Division));
        }
    }

    public string? FreshProduceCode
    {
        get => freshProduceCode;
        set
        {
            freshProduceCode = value;
            OnPropertyChanged(nameof(FreshProduceCode));
        }
    }

    public bool? Archived
    {
        get => archived;
        set
        {
            archived = value;
            OnPropertyChanged(nameof(Archived));
        }
    }

    public ObservableCollection<Division> Divisions { get; private set; }

    protected override bool CanSaveChanges()
    {
        // A description needs at least two characters: "A" is rejected, while "Ab" passes if the
        // base check also passes.
        return Description != null && Description.Length > 1 && base.CanSaveChanges();
    }


    /// <summary>
    /// A null Archived is stored as false, and Division is written back as its code.
    /// </summary>
    public override Cultivar ToInstance() => new(cultivarGuid,
        cultivarId,
        description: description,
        name: notes,
        divisionCode: Division?.DivisionCode,
        code: freshProduceCode,
        archived: archived ?? false);


    public override void RecoverFromBackup()
    {
        Archived = _backupToRecoverFrom.Archived;
        Description = _backupToRecoverFrom.Description;
        // A null or empty backup code clears Division; otherwise the first division with that code
        // is taken, or null if none matches.
        Division = string.IsNullOrEmpty(_backupToRecoverFrom.DivisionCode) ? null : Divisions.FirstOrDefault(a => a.DivisionCode == _backupToRecoverFrom.DivisionCode);
        FreshProduceCode = _backupToRecoverFrom.Code;
        Notes = _backupToRecoverFrom.Name;
    }
}
