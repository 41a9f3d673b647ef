/*
 * Builds one display row per payee in an STP pay event, showing the payee's latest update if any
 * exists and otherwise the record from the original submission. The constructor sorts the update
 * history by event date and takes the newest entry. It then pulls that payee's record out of the
 * entry's event and copies the name, pay, tax and status details into bindable properties. The
 * partial view class only loads its XAML.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Yummy.Payroll;
using Yummy.Payroll.Stp;
using Yummy.Types;

namespace ZensaRix.Payroll.Stp;

public class PayEventEmployeeVM : BindableBase
{
    private readonly List<StpHistory> updates;

    public PayEventEmployeeVM(IStpPayeeEvent original, IEnumerable<StpHistory> updates)
    {
        // Sorting ascending by EventDate means Last() below returns the newest update. ToList
        // keeps a separate list, so Count and Last() stay fixed after construction.
        this.updates = updates.OrderBy(a => a.EventDate).ToList();
        // int.Parse throws if PayeePayrollID is not a whole number, so the row cannot be built for
        // such a payee.
        EmployeeId = int.Parse(original.PayeePayrollID);

        if (this.updates.Count > 0)
        {
            CurrentUpdate = this.updates.Last();
            CurrentEvent = GetEmployeeRecord(EmployeeId, CurrentUpdate);
        }
        else
        {
            CurrentEvent = original;
        }

        ExpandCommand = new DelegateCommand(() => IsExpanded = !IsExpanded);

        LoadCurrentProperties(CurrentEvent);
    }

    public StpHistory CurrentUpdate { get; }
    public IStpPayeeEvent CurrentEvent { get; }
    public string Status => (updates.Count > 0) ? $"update {CurrentUpdate.Status}" : "original";

    private static IStpPayeeEvent GetEmployeeRecord(int employeeId, StpHistory stp)
    {
        // Payee IDs that don't parse are skipped here rather than throwing as in the constructor,
        // and the first matching payee is used.
        return stp.GetSTPEvent().GetPayees().FirstOrDefault(a => int.TryParse(a.PayeePayrollID, out var id) && id == employeeId);
    }

    private void LoadCurrentProperties(IStpPayeeEvent current)
    {
        EmployeeName = $"{current.PayeeFirstName} {current.PayeeFamilyName}";
        Gross = current.GetGrossPay();
        Tax = current.GetTax();
        TaxTypeDescription = current.GetTaxTypeDescription();

        // A payee with history opens expanded and shows the latest response and transaction id. A
        // payee without history stays collapsed and shows fixed placeholder text.
        if (updates.Count > 0)
        {
            IsExpanded = true;
            Message = CurrentUpdate.Response;
            TrxId = CurrentUpdate.PayrollTrxId;
        }
        else
        {
            IsExpanded = false;
            Message = "part of original full payload";
            TrxId = "N/A";
        }

        // These properties use private auto setters that raise no notification, so the change is
        // announced here. Message and IsExpanded notify from their own setters.
        OnPropertyChanged("EmployeeName");
        OnPropertyChanged("Gross");
        OnPropertyChanged("Tax");
        OnPropertyChanged("TaxTypeDescription");
        OnPropertyChanged("TrxId");
        OnPropertyChanged("Status");
    }

    private string message;
    public string Message { get => message; private set { message = value; OnPropertyChanged("Message"); } }

    private bool isExpanded;
    public bool IsExpanded { get => isExpanded; set { isExpanded = value; OnPropertyChanged("IsExpanded"); } }

    public int EmployeeId { get; }
    public string EmployeeName { get; private set; }
    public decimal Gross { get; private set; }
    public decimal Tax { get; private set; }
    public string TaxTypeDescription { get; private set; }
    public string TrxId { get; private set; }

    public DelegateCommand ExpandCommand { get; }
}

public partial class PayEventView
{
    public PayEventView()
    {
        InitializeComponent();
    }
}
