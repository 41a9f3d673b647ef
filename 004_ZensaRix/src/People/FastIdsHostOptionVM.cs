/*
 * Bindable option row for choosing a host organisation, with its code, employer name, availability
 * and an optional reason. A change of selection notifies bindings first and then calls the owner's
 * optional callback.
 */
namespace ZensaRix.People;

public class FastIdsHostOptionVM : Yummy.Types.BindableBase
{
    private bool isSelected;
    private readonly Action? selectionChanged;

    public FastIdsHostOptionVM(
        string orgCode,
        string employerName,
        bool isAvailable,
        string reason,
        Action? selectionChanged = null)
    {
        OrgCode = orgCode;
        EmployerName = employerName;
        IsAvailable = isAvailable;
        Reason = reason;
        this.selectionChanged = selectionChanged;
    }

    public string OrgCode { get; }
    public string EmployerName { get; }
    public bool IsAvailable { get; }
    public string Reason { get; }
    public bool HasReason => !string.IsNullOrWhiteSpace(Reason);

    public bool IsSelected
    {
        get => isSelected;
        set
        {
            // An unavailable option can't be selected but can still be cleared. Setting the same
            // value again raises neither a notification nor the callback.
            if (!IsAvailable && value)
            {
                return;
            }

            if (isSelected == value)
            {
                return;
            }

            isSelected = value;
            RaisePropertyChanged();
            selectionChanged?.Invoke();
        }
    }
}
