namespace ZensaRix.Payroll;

/// <summary>
/// One reason a payee's ATO details fail validation; a payee with several reasons gives several.
/// </summary>
public record PayeeValidationError(int EmployeeId, string Name, string Message);
