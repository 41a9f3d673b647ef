/*
 * Edits one punnet type together with its base punnet rate inside the setup editor base. Each
 * setter that feeds a validation rule raises Message and refreshes SaveCommand, so the first
 * failing rule shows and blocks saving. ToReal builds the PunnetType to store, and ToInstance
 * wraps that in a new edit model. RecoverFromBackup copies a backup's values back through the
 * setters. ShouldSaveBaseRate compares the rate with a backup, and MarkBaseRateSaved takes a new
 * backup once the rate is stored.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Yummy.List;

namespace ZensaRix.Setup;

/// <summary>
/// Editable copy of one punnet type with its base (default) punnet rate. Validation lives in
/// Message, and saving is allowed only while Message is null. The rate is saved apart from the
/// other details, only when it differs from the backup.
/// </summary>
public sealed class PunnetTypePriceEditViewModel : SetupEditVMBase<PunnetTypePriceEditViewModel>
{
    /// <summary>
    /// Read from the punnet type and passed back unchanged by ToReal; nothing here edits it.
    /// </summary>
    private readonly bool? archived;
    private string description;
    private string payslipDesc;
    private int weight;
    private int defaultTrayCount;
    private bool isSeconds;
    private int displayOrder;
    private decimal? defaultPayRate;
    private string freshOuterUnitCode;
    private string freshInnerUnitCode;
    private string innerContainerName;
    private string outerContainerName;
    private Division? division;
    private decimal? basePunnetRate;

    public PunnetTypePriceEditViewModel(PunnetType punnetType, IEnumerable<Division> divisions, decimal? basePunnetRate, bool isBlank = false)
        : base(true, isBlank)
    {
        PunnetTypeId = punnetType.PunnetTypeId;
        archived = punnetType.Archived;
        description = punnetType.Description;
        payslipDesc = punnetType.PayslipDesc;
        weight = punnetType.Weight;
        defaultTrayCount = punnetType.DefaultTrayCount;
        isSeconds = punnetType.IsSeconds;
        displayOrder = punnetType.DisplayOrder;
        defaultPayRate = punnetType.DefaultPayRate;
        freshOuterUnitCode = punnetType.FreshOuterUnitCode;
        freshInnerUnitCode = punnetType.FreshInnerUnitCode;
        innerContainerName = punnetType.InnerContainerName;
        outerContainerName = punnetType.OuterContainerName;
        this.basePunnetRate = basePunnetRate;
        // A null divisions argument gives an empty list. Then no division can match, and Message
        // asks for one.
        Divisions = new ObservableCollection<Division>(divisions ?? []);
        // Matched by DivisionCode. With no match, Division stays null.
        division = Divisions.FirstOrDefault(a => a.DivisionCode == punnetType.DivisionCode);
    }

    public int PunnetTypeId { get; }
    public override string EntityTitle => Description;
    public override int EntityIdDisplay => PunnetTypeId;

    /// <summary>
    /// As the punnet type holds it; null counts as active.
    /// </summary>
    public new bool? Archived => archived;

    public string Description
    {
        get => description;
        set { description = value; OnPropertyChanged(); OnPropertyChanged(nameof(EntityTitle)); ValidationChanged(); }
    }

    public string PayslipDesc { get => payslipDesc; set { payslipDesc = value; Changed(); } }
    public int Weight { get => weight; set { weight = value; Changed(); } }
    public int DefaultTrayCount { get => defaultTrayCount; set { defaultTrayCount = value; Changed(); } }
    /// <summary>
    /// These setters only notify. No rule in Message reads them, so validation and SaveCommand are
    /// not refreshed.
    /// </summary>
    public bool IsSeconds { get => isSeconds; set { isSeconds = value; OnPropertyChanged(); } }
    public int DisplayOrder { get => displayOrder; set { displayOrder = value; OnPropertyChanged(); } }
    public string FreshOuterUnitCode { get => freshOuterUnitCode; set { freshOuterUnitCode = value; OnPropertyChanged(); } }
    public string FreshInnerUnitCode { get => freshInnerUnitCode; set { freshInnerUnitCode = value; OnPropertyChanged(); } }
    public string InnerContainerName { get => innerContainerName; set { innerContainerName = value; OnPropertyChanged(); } }
    public string OuterContainerName { get => outerContainerName; set { outerContainerName = value; OnPropertyChanged(); } }

    public ObservableCollection<Division> Divisions { get; }
    public Division? Division { get => division; set { division = value; Changed(); } }

    /// <summary>
    /// The default rate paid a punnet; null when none is set.
    /// </summary>
    public decimal? BasePunnetRate { get => basePunnetRate; set { basePunnetRate = value; Changed(); } }

    /// <summary>
    /// The first failing rule, or null when every rule passes.
    /// </summary>
    public string? Message
    {
        get
        {
            // Rules run in this order and the first failure wins. For example, an empty
            // Description together with a negative Weight reports only the description rule.
            // IsNullOrWhiteSpace is tested first, so Length is never read on null.
            if (string.IsNullOrWhiteSpace(Description) || Description == "Fill me" || Description.Length > 50) return "Enter a description of 1 to 50 characters.";
            if (string.IsNullOrWhiteSpace(PayslipDesc) || PayslipDesc == "Fill me") return "Enter a payroll description.";
            if (Weight < 0 || DefaultTrayCount < 0) return "Weight and tray count cannot be negative.";
            if (Division is null) return "Select a division.";
            // This is a lifted comparison: a null rate gives false, so having no rate passes this
            // rule.
            if (BasePunnetRate < 0) return "The punnet rate cannot be negative.";
            return null;
        }
    }

    protected override bool CanSaveChanges() => base.CanSaveChanges() && Message is null;

    /// <summary>
    /// The rate is saved when one is set and it differs from the backup's.
    /// </summary>
    public bool ShouldSaveBaseRate(PunnetTypePriceEditViewModel backup) =>
        BasePunnetRate.HasValue && BasePunnetRate != backup?.BasePunnetRate;

    /// <summary>
    /// The stored values become the backup that later edits are compared with.
    /// </summary>
    public void MarkBaseRateSaved() => MakeBackup();

    /// <summary>
    /// Descriptions are trimmed on the way out, so " Tray 1 " is stored as "Tray 1". A null
    /// Division gives a null division code.
    /// </summary>
    public PunnetType ToReal() => new(
        PunnetTypeId,
        Description?.Trim(),
        PayslipDesc?.Trim(),
        Weight,
        DefaultTrayCount,
        IsSeconds,
        DisplayOrder,
        defaultPayRate,
        FreshOuterUnitCode,
        FreshInnerUnitCode,
        archived,
        InnerContainerName,
        OuterContainerName,
        Division?.DivisionCode);

    /// <summary>
    /// Builds the stored form first, so the new model holds trimmed descriptions, the original
    /// archived flag and the original default pay rate.
    /// </summary>
    public override PunnetTypePriceEditViewModel ToInstance() => new(ToReal(), Divisions, BasePunnetRate, IsBlank);

    public override void RecoverFromBackup()
    {
        var backup = GetBackup();
        Description = backup.Description;
        PayslipDesc = backup.PayslipDesc;
        Weight = backup.Weight;
        DefaultTrayCount = backup.DefaultTrayCount;
        IsSeconds = backup.IsSeconds;
        DisplayOrder = backup.DisplayOrder;
        FreshOuterUnitCode = backup.FreshOuterUnitCode;
        FreshInnerUnitCode = backup.FreshInnerUnitCode;
        InnerContainerName = backup.InnerContainerName;
        OuterContainerName = backup.OuterContainerName;
        // Looks up the backup's division by code in this model's own Divisions, so the selection
        // is an item of the bound list. No match gives null.
        Division = Divisions.FirstOrDefault(a => a.DivisionCode == backup.Division?.DivisionCode);
        BasePunnetRate = backup.BasePunnetRate;
    }

    /// <summary>
    /// CallerMemberName supplies the calling setter's name, so each setter announces itself and
    /// then refreshes validation.
    /// </summary>
    private void Changed([CallerMemberName] string? propertyName = null)
    {
        OnPropertyChanged(propertyName);
        ValidationChanged();
    }

    /// <summary>
    /// Message is computed on each read, so after an input changes it is enough to raise its change
    /// and the save command's state.
    /// </summary>
    private void ValidationChanged()
    {
        OnPropertyChanged(nameof(Message));
        SaveCommand.RaiseCanExecuteChanged();
    }
}
