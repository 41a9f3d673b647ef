/*
 * Holds the fixed shape of a SAFF comma-separated file: a column count, a default version string,
 * and two header rows. The section row labels groups of columns, and the field row names each
 * column beneath it. Both rows are single-line raw string literals whose closing delimiter sits at
 * column zero, so no indentation is stripped and neither string ends in a newline.
 */
namespace Talredex.Super.Saff;

/// <summary>
/// Has only constants, so callers read them at compile time and never create an instance.
/// </summary>
public static class SaffLayout
{
    /// <summary>
    /// The expected number of columns in each row; nothing here checks it against the header
    /// strings.
    /// </summary>
    public const int ColumnCount = 133;
    public const string DefaultVersion = "1.0";

    /// <summary>
    /// Each group label fills the first cell of its group, and empty cells span the rest of that
    /// group. For example, HEADER sits in column 2 above SourceEntityID with three empty cells
    /// after it, and SENDER lands in column 6 above ABN, matching the field row cell for cell.
    /// </summary>
    public const string SectionHeaderRow = """
LINE ID,HEADER,,,,SENDER,,,,,,,PAYER,,,,,PAYEE/RECEIVER,,,,,,,,,,,,EMPLOYER,,,,SUPER FUND MEMBER COMMON,,,,,,,,,,,,,,,,,,,,,,,,SUPER FUND MEMBER CONTRIBUTIONS,,,,,,,,,,SUPER FUND MEMBER REGISTRATION,,,,,,,,,,,,,,,,DEFINED BENEFITS CONTRIBUTIONS,,,,,,,,,,,,,,,,DEFINED BENEFITS REGISTRATION,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,
""";

    /// <summary>
    /// Field names repeat across groups, such as ABN, Service Fraction and Employee Location
    /// Identifier. A column therefore has to be found by position, or by this name together with
    /// its section, not by name alone.
    /// </summary>
    public const string FieldHeaderRow = """
ID,SourceEntityID,SourceEntityIDType,SourceElectronicServiceAddress,ElectronicErrorMessaging,ABN,Organisational Name Text,Family Name,Given Name,Other Given Name,E-mail Address Text,Telephone Minimal Number,ABN,Organisational Name Text,BSB Number,Account Number,Account Name Text,ABN,USI,Organisational Name Text,TargetElectronicServiceAddress,Payment Method Code,Transaction Date,Payment/Customer Reference Number,Bpay Biller Code,Payment Amount,BSB Number,Account Number,Account Name Text,ABN,Location ID,Organisational Name Text,Superannuation Fund Generated Employer Identifier,TFN ,Person Name Title Text,Person Name Suffix text,Family Name,Given Name,Other Given Name,Sex Code,Birth Date,Address Usage Code,Address Details Line 1 Text,Address Details Line 2 Text,Address Details Line 3 Text,Address Details Line 4 Text,Locality Name Text,Postcode Text,State or Territory Code,Country Code,E-mail Address Text,Telephone Minimal Number Landline,Telephone Minimal Number Mobile,Member Client Identifier,Payroll Number Identifier,Employment End Date,Employment End Reason Text,Pay Period Start Date,Pay Period End Date,Superannuation Guarantee Amount,Award or Productivity Amount,Personal Contributions Amount,Salary Sacrificed Amount,Voluntary Amount,Spouse Contributions Amount,Child Contributions Amount,Other Third Party Contributions Amount,Employment Start Date,At Work Indicator,Annual Salary for Benefits Amount,Annual Salary for Contributions Amount,Annual Salary for Contributions Effective Start Date,Annual Salary for Contributions Effective End Date,Annual Salary for Insurance Amount,Weekly Hours Worked Number,Occupation Description,Insurance Opt Out Indicator,Fund Registration Date,Benefit Category Text,Employment Status Code,Super Contribution Commence Date,Super Contribution Cease Date,Member Registration Amendment Reason Text,Defined Benefit Member Pre Tax Contribution,Defined Benefit Member Post Tax Contribution,Defined Benefit Employer Contribution,Defined Benefit Notional Member Pre Tax Contribution,Defined Benefit Notional Member Post Tax Contribution,Defined Benefit Notional Employer Contribution,Ordinary Time Earnings,Actual Periodic Salary or Wages Earned,Superannuable Allowances Paid,Notional Superannuable Allowances,Service Fraction,Service Fraction Effective Date,Full Time Hours,Contracted Hours,Actual Hours Paid,Employee Location Identifier,Service Fraction,Service Fraction Start Date,Service Fraction End Date,Defined Benefit Employer Rate,Defined Benefit Employer Rate Start Date,Defined Benefit Employer Rate End Date,Defined Benefit Member Rate,Defined Benefit Member Rate Start Date,Defined Benefit Member Rate End Date,Defined Benefit Annual Salary 1,Defined Benefit Annual Salary 1 Start Date,Defined Benefit Annual Salary 1 End Date,Defined Benefit Annual Salary 2,Defined Benefit Annual Salary 2 Start Date,Defined Benefit Annual Salary 2 End Date,Defined Benefit Annual Salary 3,Defined Benefit Annual Salary 3 Start Date,Defined Benefit Annual Salary 3 End Date,Defined Benefit Annual Salary 4,Defined Benefit Annual Salary 4 Start Date,Defined Benefit Annual Salary 4 End Date,Defined Benefit Annual Salary 5,Defined Benefit Annual Salary 5 Start Date,Defined Benefit Annual Salary 5 End Date,Leave Without Pay Code,Leave Without Pay Code Start Date,Leave Without Pay Code End Date,Annual Salary for Insurance Effective Date,Annual Salary for Benefits Effective Date,Employee Status Effective Date,Employee Benefit Category Effective Date,Employee Location Identifier,Employee Location Identifier Start Date,Employee Location Identifier End Date
""";
}
