/*
 * Gives the zero-based cell positions that SaffWriter.BuildLineCells fills in a row of
 * SaffLayout.ColumnCount cells, in the order of the column-name header row. Positions 1 to 4,
 * under SourceEntityID through ElectronicErrorMessaging, have no constant and stay empty on
 * contribution lines, as does every position after OtherThirdPartyContributionsAmount, where the
 * registration and defined benefit columns begin. Changing a value moves that field under a
 * different header column in every written line.
 */
namespace Talredex.Super.Saff;

public static class SaffColumn
{
    /// <summary>
    /// BuildLineCells writes the line id to cell 0 directly rather than through this constant, so
    /// changing it alone does not move the id.
    /// </summary>
    public const int LineId = 0;

    /// <summary>
    /// Sender block, 5 to 11, matches the ABN through Telephone Minimal Number headers that follow
    /// the four source columns.
    /// </summary>
    public const int SenderAbn = 5;
    public const int SenderOrganisationName = 6;
    public const int SenderContactFamilyName = 7;
    public const int SenderContactGivenName = 8;
    public const int SenderContactOtherGivenName = 9;
    public const int SenderContactEmail = 10;
    public const int SenderContactPhone = 11;

    /// <summary>
    /// Payer block, 12 to 16: ABN, name, BSB, account number and account name.
    /// </summary>
    public const int PayerAbn = 12;
    public const int PayerOrganisationName = 13;
    public const int PayerBsb = 14;
    public const int PayerAccountNumber = 15;
    public const int PayerBankAccountName = 16;

    /// <summary>
    /// Payee block, 17 to 28: fund identity, payment details, then the SMSF bank fields under the
    /// second BSB Number, Account Number and Account Name Text headers.
    /// </summary>
    public const int FundAbn = 17;
    public const int FundUsi = 18;
    public const int FundOrganisationName = 19;
    public const int SmsfElectronicServiceAddress = 20;
    public const int PaymentMethodCode = 21;
    public const int PaymentDate = 22;
    public const int PaymentReferenceNumber = 23;
    public const int BpayBillerCode = 24;
    public const int PaymentAmount = 25;
    public const int SmsfBsb = 26;
    public const int SmsfAccountNumber = 27;
    public const int SmsfAccountName = 28;

    public const int EmployerAbn = 29;
    public const int EmployerLocationId = 30;
    public const int EmployerOrganisationName = 31;
    public const int FundGeneratedEmployerId = 32;

    /// <summary>
    /// Member common block runs 33 to 56; 33 sits under the TFN header.
    /// </summary>
    public const int EmployeeTfnOrId = 33;
    public const int EmployeeNameTitle = 34;
    public const int EmployeeNameSuffix = 35;
    public const int EmployeeFamilyName = 36;
    public const int EmployeeGivenName = 37;
    public const int EmployeeOtherGivenName = 38;
    public const int EmployeeSexCode = 39;
    public const int EmployeeBirthDate = 40;
    public const int EmployeeAddressUsageCode = 41;
    public const int EmployeeAddressLine1 = 42;
    public const int EmployeeAddressLine2 = 43;
    public const int EmployeeAddressLine3 = 44;
    public const int EmployeeAddressLine4 = 45;
    public const int EmployeeSuburb = 46;
    public const int EmployeePostcode = 47;
    public const int EmployeeStateCode = 48;
    public const int EmployeeCountryCode = 49;
    public const int EmployeeEmail = 50;
    public const int EmployeePhoneLandline = 51;
    public const int EmployeePhoneMobile = 52;
    public const int EmployeeFundMemberNumber = 53;
    public const int EmployeePayrollNumber = 54;
    public const int EmploymentEndDate = 55;
    public const int EmploymentEndReason = 56;

    /// <summary>
    /// Contributions block, 57 to 66; after 66 come the registration and defined benefit headers,
    /// which no constant covers.
    /// </summary>
    public const int PayPeriodStartDate = 57;
    public const int PayPeriodEndDate = 58;
    public const int SuperGuaranteeAmount = 59;
    public const int AwardOrProductivityAmount = 60;
    public const int PersonalContributionsAmount = 61;
    public const int SalarySacrificedAmount = 62;
    public const int VoluntaryAmount = 63;
    public const int SpouseContributionsAmount = 64;
    public const int ChildContributionsAmount = 65;
    public const int OtherThirdPartyContributionsAmount = 66;
}
