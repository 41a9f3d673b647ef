using Yummy.Types;

namespace Yummy.Employees;

/// <summary>
/// One repayment a payslip took off an employee's account.
/// </summary>
public record EmployeeAccountTransaction(int PayslipId, DateTime PaymentDate, decimal Amount, string Description);

/// <summary>Opens a new account for an employee; the account carries no id yet.</summary>
public record OpenEmployeeAccountCommand(Guid Id, EmployeeAccount Account) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<OpenEmployeeAccountCommand>.Create(this, orgCode, username, stationName, Id);
}

/// <summary>Changes the terms of an existing account; its pay item type stays.</summary>
public record AdjustEmployeeAccountCommand(Guid Id, int AccountId, DateTime OpeningDate, decimal? StartingBalance,
    decimal? AutoRepayment, string PayslipDescription, DateTime? ClosingDate) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<AdjustEmployeeAccountCommand>.Create(this, orgCode, username, stationName, Id);
}

public record DeleteEmployeeAccountCommand(Guid Id, int AccountId) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<DeleteEmployeeAccountCommand>.Create(this, orgCode, username, stationName, Id);
}

/// <summary>Closes an account as of the given date.</summary>
public record CloseEmployeeAccountCommand(Guid Id, int AccountId, DateTime EffectiveDate) : IYummyCommand
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<CloseEmployeeAccountCommand>.Create(this, orgCode, username, stationName, Id);

    public EmployeeAccountClosedEvent Accept() => new(Id, AccountId, EffectiveDate);
}

public record EmployeeAccountClosedEvent(Guid Id, int AccountId, DateTime EffectiveDate, int EventStream = 10) : IYummyEvent
{
    public IEnvelope Envelop(string orgCode, string username, string stationName) =>
        Envelope<EmployeeAccountClosedEvent>.Create(this, orgCode, username, stationName, Id);
}
