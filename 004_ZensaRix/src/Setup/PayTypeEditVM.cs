using Yummy.Payroll;

namespace ZensaRix.Setup;

/// <summary>
/// Edit model for one pay item type: only custom types can be edited (renamed), and a description
/// is required before saving. Any type can be archived and restored.
/// </summary>
public class PayTypeEditVM : SetupEditVMBase<PayslipItemType>
{
    private readonly bool isCustom;
    private string description;

    public PayTypeEditVM(PayslipItemType type, bool isBlank)
        : base(type.IsCustom, isBlank, true)
    {
        PayslipItemTypeId = type.Id;
        isCustom = type.IsCustom;
        description = type.Description;
        isArchived = type.Archived;
    }

    public int PayslipItemTypeId { get; }

    public override string EntityTitle => Description;

    public override int EntityIdDisplay => PayslipItemTypeId;

    public string Description
    {
        get { return description; }
        set
        {
            description = value;
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(EntityTitle));
            SaveCommand.RaiseCanExecuteChanged();
        }
    }

    protected override bool CanSaveChanges()
    {
        return base.CanSaveChanges() && !string.IsNullOrWhiteSpace(Description);
    }

    public override PayslipItemType ToInstance()
    {
        return new PayslipItemType(PayslipItemTypeId, Description, Archived, isCustom);
    }

    public override void RecoverFromBackup()
    {
        var backup = GetBackup();
        Description = backup.Description;
        Archived = backup.Archived;
    }
}
