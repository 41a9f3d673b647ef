namespace Yummy.Employees;

/// <summary>
/// A running account against an employee (a loan, advance or bond) repaid from pay through its
/// pay item type; an account with a closing date is closed.
/// </summary>
public record EmployeeAccount(
    int? AccountId,
    int EmployeeId,
    DateTime OpeningDate,
    string AccountName,
    decimal? StartingBalance,
    decimal? AutoRepayment,
    string PayslipDescription,
    int PayItemType,
    DateTime? ClosingDate,
    bool IsClosed,
    DateTimeOffset ModifiedAt,
    int? PayslipId,
    EmployeeAccountTransaction[]? Transactions = null)
{
    /// <summary>
    /// The repayments payslips have taken off the account, as the server lists them; a parameter
    /// too, so that the server's protobuf list (every member a constructor parameter) can be read.
    /// </summary>
    public EmployeeAccountTransaction[] Transactions { get; init; } = Transactions ?? [];
}

/// <summary>
/// A basis of employment (e.g. casual, full time) that an employee can be employed on; an
/// employee record stores the id, pay setups the code.
/// </summary>
public record EmploymentBasis(int Id, string Code, string Description)
{
    /// <summary>
    /// The bases an employment record may hold: casual, part time and full time (ids 1 to 3,
    /// codes C, P and F), used when a farm has no list of its own.
    /// </summary>
    public static EmploymentBasis[] GetStandardList() =>
        [new(1, "C", "Casual"), new(2, "P", "Part time"), new(3, "F", "Full time")];
}

/// <summary>
/// One day an employee worked: the activity and the hours.
/// </summary>
public record EmployeeWorkDay(int EmployeeId, DateTime WorkDate, int ActivityId, string ActivityName, decimal HoursWorked);
