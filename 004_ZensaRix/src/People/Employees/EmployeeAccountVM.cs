using Yummy.Employees;
using Yummy.Payroll;

namespace ZensaRix.People.Employees;

/// <summary>
/// One employee account in the deductions list, with its balance worked out from the repayments.
/// An account without an id is a virtual grouping: repayments of a deduction type with no account
/// opened for it.
/// </summary>
public class EmployeeAccountVM
{
    private readonly List<PayslipItemType> payTypes;

    public EmployeeAccountVM(EmployeeAccount account, List<PayslipItemType> payTypes)
    {
        Account = account;
        this.payTypes = payTypes ?? new List<PayslipItemType>();
    }

    public EmployeeAccount Account { get; private set; }

    public bool IsVirtual => Account.AccountId is null;
    public bool Closed => Account.IsClosed || Account.ClosingDate != null;
    public string? PayItemTypeName => payTypes.FirstOrDefault(a => a.Id == Account.PayItemType)?.Description;

    /// <summary>What is still owing: the starting balance less every repayment.</summary>
    public decimal Balance => (Account.StartingBalance ?? 0) - Account.Transactions.Sum(a => a.Amount);

    /// <summary>The date of the latest repayment, or null when none was made.</summary>
    public DateTime? LastPayment => Account.Transactions.Length == 0
        ? null
        : Account.Transactions.Max(a => a.PaymentDate);

    /// <summary>Applies an accepted close to this account.</summary>
    public void Apply(EmployeeAccountClosedEvent e)
    {
        if (e.AccountId != Account.AccountId)
            return;
        Account = Account with { ClosingDate = e.EffectiveDate, IsClosed = true };
    }
}
