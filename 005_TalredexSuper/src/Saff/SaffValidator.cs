/*
 * Checks a SAFF superannuation contribution file before export and reports each problem as an
 * error or a warning; some errors also carry a block reason. Validate puts the header check, the
 * empty-file check and the cross-line duplicate checks into one file-level list. It then builds a
 * separate issue list for each line, running the sender, payer and employer checks and then the
 * fund, employee and contribution checks. The private checks append to a list the caller passes in
 * rather than returning their own. Results are wrapped in SaffFileValidationResult, where only
 * Error-severity issues count against export.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talredex.Super.Saff;

/// <summary>
/// Pairs the file-level issues with the per-line results. Warnings never affect HasFileErrors, so
/// file-level warnings alone do not stop CanExport. BlockedLines reruns its filter on every read,
/// and CanExport reads it each time.
/// </summary>
public record SaffFileValidationResult(
    IReadOnlyList<SaffValidationIssue> FileIssues,
    IReadOnlyList<SaffLineValidationResult> LineResults)
{
    /// <summary>True when the file carries at least one blocking file-level issue.</summary>
    public bool HasFileErrors => FileIssues.Any(issue => issue.Severity == SaffValidationSeverity.Error);

    /// <summary>Line results that are blocked.</summary>
    public IReadOnlyList<SaffLineValidationResult> BlockedLines => LineResults.Where(line => line.IsBlocked).ToList();

    /// <summary>True when the file, and every line, is clear to export. Always false for an empty file.</summary>
    public bool CanExport => !HasFileErrors && LineResults.Count > 0 && BlockedLines.Count == 0;
}

/// <summary>
/// SAFF-specific validation: ABN, TFN, and phone formats; required header, sender, payer,
/// employer, and employee fields; fund membership rules (an APRA USI, or SMSF ABN, address and
/// bank details); and per-line contribution amounts and pay periods.
/// </summary>
public static class SaffValidator
{
    public static SaffFileValidationResult Validate(SaffContributionFile file)
    {
        List<SaffValidationIssue> fileIssues = [];

        ValidateHeader(file.Header, fileIssues);
        if (file.Lines.Count == 0)
        {
            fileIssues.Add(Error(null, "File contains no contribution lines."));
        }
        // The duplicate check runs over the whole list before any per-line validation. Its errors
        // go to the file-level list, not onto the lines that repeat.
        ValidateNoDuplicateEmployeeIds(file.Lines, fileIssues);

        List<SaffLineValidationResult> lineResults = new(file.Lines.Count);
        for (int index = 0; index < file.Lines.Count; index++)
        {
            SaffContributionLine line = file.Lines[index];
            List<SaffValidationIssue> lineIssues = [];

            // Sender, payer, and employer details are carried on every line, so they are checked per line.
            lineIssues.AddRange(ValidateEmployerContext(line.Sender, line.Payer, line.Employer));
            // The header's NegativesSupported flag is the only file-level value passed down to the
            // line checks.
            lineIssues.AddRange(ValidateEmployeeLine(line, file.Header.NegativesSupported));

            lineResults.Add(new SaffLineValidationResult(index + 1, lineIssues));
        }

        return new SaffFileValidationResult(fileIssues, lineResults);
    }

    /// <summary>Employer-context checks shared by the file and per-line validation.</summary>
    public static IReadOnlyList<SaffValidationIssue> ValidateEmployerContext(
        SaffSender sender, SaffPayer payer, SaffEmployer employer)
    {
        List<SaffValidationIssue> issues = [];
        ValidateSender(sender, issues);
        ValidatePayer(payer, issues);
        ValidateEmployer(employer, issues);
        return issues;
    }

    /// <summary>Fund, employee, and contribution-line checks for one line — the file's negatives setting decides strictness.</summary>
    public static IReadOnlyList<SaffValidationIssue> ValidateEmployeeLine(
        SaffContributionLine line, bool negativesSupported = false)
    {
        // With the default negativesSupported of false, a caller checking a single line gets the
        // strict rule that rejects any negative component amount.
        List<SaffValidationIssue> issues = [];
        ValidateFund(line.Fund, line.Employee, issues);
        ValidateEmployee(line.Employee, issues);
        ValidateContribution(line.Contribution, negativesSupported, issues);
        return issues;
    }

    // One employee must appear once per file; a TFN or payroll employee number repeated
    // on more than one line is blocking, reported once per repeated value.
    private static void ValidateNoDuplicateEmployeeIds(
        IReadOnlyList<SaffContributionLine> lines, List<SaffValidationIssue> issues)
    {
        // ATO special TFN codes appear on many lines legitimately,
        // so they are excluded from the duplicate check.
        foreach (var group in lines
            .Select(line => (Tfn: line.Employee.TfnOrEmployeeId ?? "", line.Employee.PayrollEmployeeNumber))
            .GroupBy(entry => entry.Tfn.Replace(" ", ""))
            .Where(group => group.Key.Length > 0 && !SpecialTfnCodes.Contains(group.Key) && group.Count() > 1))
        {
            // Lines are grouped on the identifier with spaces removed, so '123 456 782' and
            // '123456782' fall into one group, and the message shows the first line's value as
            // entered. Any non-empty TfnOrEmployeeId is checked here, including values that are
            // employee ids rather than TFNs. Blank identifiers are left to the per-line TfnMissing
            // error.
            string employeeIds = string.Join(", ", group.Select(entry => entry.PayrollEmployeeNumber));
            issues.Add(Error(null,
                $"TFN '{group.First().Tfn}' appears on more than one line (employees {employeeIds}); "
                + "a TFN must be unique within the file."));
        }

        // Payroll numbers are grouped exactly as stored, with no trimming or case folding. Blank
        // ones are skipped, so missing numbers are reported per line rather than as duplicates.
        // The same employee repeated with the same TFN produces both this error and the TFN error
        // above.
        foreach (var group in lines
            .Select(line => line.Employee.PayrollEmployeeNumber)
            .Where(id => !string.IsNullOrWhiteSpace(id))
            .GroupBy(id => id)
            .Where(group => group.Count() > 1))
        {
            issues.Add(Error(null,
                $"Employee {group.Key} appears on more than one line; each employee must appear once per file."));
        }
    }

    private static void ValidateHeader(SaffFileHeader header, List<SaffValidationIssue> issues)
    {
        if (string.IsNullOrWhiteSpace(header.Version))
        {
            issues.Add(Error(null, "Header VERSION value is missing."));
        }

        // FILE ID is mandatory, max 20 chars, letters/digits/hyphen/underscore.
        string fileId = header.FileId ?? "";
        // A null FileId is treated as empty. The three FILE ID rules are tested in sequence and
        // stop at the first failure, so an over-long id that also has bad characters reports only
        // its length.
        if (fileId.Length == 0)
        {
            issues.Add(Error(null, "Header FILE ID is missing."));
        }
        else if (fileId.Length > 20)
        {
            issues.Add(Error(null, $"Header FILE ID '{fileId}' is longer than 20 characters."));
        }
        else if (!fileId.All(c => char.IsAsciiLetterOrDigit(c) || c == '-' || c == '_'))
        {
            // char.IsAsciiLetterOrDigit rejects accented and other non-ASCII letters, and spaces
            // fail too, so 'RUN 01' is reported here.
            issues.Add(Error(null,
                $"Header FILE ID '{fileId}' contains characters outside letters, digits, hyphen, and underscore."));
        }
    }

    private static void ValidateSender(SaffSender sender, List<SaffValidationIssue> issues)
    {
        // Null, blank and malformed ABNs all fail IsValidAbn, hence the combined message. The five
        // contact fields below are required, and whitespace-only values count as missing; none of
        // these errors carries a block reason.
        if (!IsValidAbn(sender.Abn))
        {
            issues.Add(Error(null, $"Sender ABN '{sender.Abn}' is missing or fails the ABN check."));
        }

        RequireValue(issues, sender.OrganisationName, "Sender organisation name");
        RequireValue(issues, sender.ContactFamilyName, "Sender contact family name");
        RequireValue(issues, sender.ContactGivenName, "Sender contact given name");
        RequireValue(issues, sender.ContactEmail, "Sender contact email");
        RequireValue(issues, sender.ContactPhone, "Sender contact phone");
    }

    private static void ValidatePayer(SaffPayer payer, List<SaffValidationIssue> issues)
    {
        if (!IsValidAbn(payer.Abn))
        {
            issues.Add(Error(null, $"Payer ABN '{payer.Abn}' is missing or fails the ABN check."));
        }

        RequireValue(issues, payer.OrganisationName, "Payer organisation name");
        RequireValue(issues, payer.BankAccountName, "Payer bank account name");
        RequireValue(issues, payer.AccountNumber, "Payer bank account number");

        // Only hyphens are removed, so '123-456' becomes '123456' and passes, while '123 456'
        // keeps its space and fails the digit test. A null BSB becomes empty and fails on length.
        string bsb = (payer.Bsb ?? "").Replace("-", "");
        if (bsb.Length != 6 || !bsb.All(char.IsAsciiDigit))
        {
            issues.Add(Error(null, $"Payer BSB '{payer.Bsb}' is not a six digit BSB."));
        }
    }

    private static void ValidateFund(SaffFund fund, SaffEmployee employee, List<SaffValidationIssue> issues)
    {
        // The code is matched exactly and case-sensitively, so 'BPAY' or a null code fails here.
        // The reference-number check below fires only for the exact spelling 'Bpay'.
        if (fund.PaymentMethodCode is not ("DirectCredit" or "DirectDebit" or "Bpay"))
        {
            issues.Add(Error(null, $"Payment method code '{fund.PaymentMethodCode}' is not DirectCredit, DirectDebit, or Bpay."));
        }

        if (fund.PaymentMethodCode == "Bpay" && string.IsNullOrWhiteSpace(fund.PaymentReferenceNumber))
        {
            issues.Add(Error(null, "BPAY payment method requires a payment reference number."));
        }

        // The fund ABN is optional at this point, but when present it must pass the checksum. A
        // malformed SMSF ABN is reported here with no block reason, whereas a blank one reaches
        // the SmsfAbnMissing error further down.
        if (!string.IsNullOrWhiteSpace(fund.Abn) && !IsValidAbn(fund.Abn))
        {
            issues.Add(Error(null, $"Fund ABN '{fund.Abn}' fails the ABN check."));
        }

        // Every fund kind other than Apra takes the SMSF branch.
        if (fund.Kind == SaffFundKind.Apra)
        {
            if (string.IsNullOrWhiteSpace(fund.Usi))
            {
                issues.Add(Error(PaydaySuperBlockReason.FundUsiMissing,
                    "APRA fund has no USI."));
            }
            if (string.IsNullOrWhiteSpace(fund.Abn) && string.IsNullOrWhiteSpace(fund.OrganisationName))
            {
                issues.Add(Warning(
                    "APRA fund ABN and name are blank; OZEDI/FVS will populate fund details from the USI."));
            }
            // For an APRA fund, a missing member number blocks only when the fund is not the
            // employer's default fund; with the default fund it becomes a warning.
            if (string.IsNullOrWhiteSpace(employee.FundMemberNumber))
            {
                if (fund.IsEmployerDefaultFund)
                {
                    issues.Add(Warning(
                        "No member number: sent as a new-member registration with the employer's default fund — "
                        + "capture the fund-assigned member number from the response."));
                }
                else
                {
                    issues.Add(Error(PaydaySuperBlockReason.MemberNumberMissing,
                        "Employee has no fund member number (required for a choice fund)."));
                }
            }
        }
        else
        {
            // Each missing SMSF detail is a separate error with its own block reason, except that
            // the three bank fields share one error.
            if (string.IsNullOrWhiteSpace(fund.Abn))
            {
                issues.Add(Error(PaydaySuperBlockReason.SmsfAbnMissing, "SMSF has no ABN."));
            }
            if (string.IsNullOrWhiteSpace(fund.SmsfElectronicServiceAddress))
            {
                issues.Add(Error(PaydaySuperBlockReason.SmsfEsaMissing,
                    "SMSF has no electronic service address."));
            }
            if (string.IsNullOrWhiteSpace(fund.SmsfBsb)
                || string.IsNullOrWhiteSpace(fund.SmsfAccountNumber)
                || string.IsNullOrWhiteSpace(fund.SmsfAccountName))
            {
                issues.Add(Error(PaydaySuperBlockReason.SmsfBankMissing,
                    "SMSF bank BSB, account number, or account name is missing."));
            }

            // A missing member number on an SMSF line is only a warning.
            if (string.IsNullOrWhiteSpace(employee.FundMemberNumber))
            {
                issues.Add(Warning("SMSF line has no fund member number."));
            }
        }
    }

    private static void ValidateEmployer(SaffEmployer employer, List<SaffValidationIssue> issues)
    {
        if (!IsValidAbn(employer.Abn))
        {
            issues.Add(Error(null, $"Employer ABN '{employer.Abn}' is missing or fails the ABN check."));
        }

        RequireValue(issues, employer.OrganisationName, "Employer organisation name");
    }

    private static void ValidateEmployee(SaffEmployee employee, List<SaffValidationIssue> issues)
    {
        // The identifier checks run before the name, sex, birth date and address checks, so their
        // issues come first in the line's list.
        ValidateEmployeeIdentifier(employee, issues);
        ValidateIdentifierCrossChecks(employee, issues);

        if (string.IsNullOrWhiteSpace(employee.FamilyName) || string.IsNullOrWhiteSpace(employee.GivenName))
        {
            issues.Add(Error(PaydaySuperBlockReason.EmployeeNameMissing,
                "Employee family or given name is missing."));
        }

        if (employee.Sex == null)
        {
            issues.Add(Error(PaydaySuperBlockReason.EmployeeSexMissing,
                "Employee sex code is missing."));
        }
        if (employee.BirthDate == null)
        {
            issues.Add(Error(PaydaySuperBlockReason.EmployeeDateOfBirthMissing,
                "Employee birth date is missing."));
        }

        ValidateEmployeeAddress(employee, issues);

        // A missing payroll number blocks export but carries no block reason. It also keeps the
        // line out of the duplicate payroll-number check.
        if (string.IsNullOrWhiteSpace(employee.PayrollEmployeeNumber))
        {
            issues.Add(Error(null,
                "Payroll employee number is missing; OZEDI requires PayrollID."));
        }

        // Soft contact-detail rules — warnings, not export blockers.
        if (string.IsNullOrWhiteSpace(employee.Email))
        {
            issues.Add(Warning("Employee email is missing."));
        }
        // Either phone field is enough; the warning appears only when both are blank.
        if (string.IsNullOrWhiteSpace(employee.PhoneLandline) && string.IsNullOrWhiteSpace(employee.PhoneMobile))
        {
            issues.Add(Warning("Employee has no phone number; the SAFF layout expects at least one."));
        }
    }

    // A nine-digit identifier is treated as a TFN and must pass the TFN check;
    // anything else is treated as an employee id.
    private static void ValidateEmployeeIdentifier(SaffEmployee employee, List<SaffValidationIssue> issues)
    {
        // Spaces are stripped before the value is classified. Trace: '123 456 782' becomes
        // '123456782', which is nine digits and not a special code, so it goes through IsValidTfn.
        // '12345678' has only eight digits and draws just the employee-id warning.
        string identifier = (employee.TfnOrEmployeeId ?? "").Replace(" ", "");
        if (identifier.Length == 0)
        {
            issues.Add(Error(PaydaySuperBlockReason.TfnMissing, "Employee has no TFN or employee id."));
            return;
        }

        // Special codes return before the checksum and produce a warning instead of an error.
        if (SpecialTfnCodes.Contains(identifier))
        {
            issues.Add(Warning(
                $"Employee uses ATO special TFN code '{identifier}'; ensure the payroll employee number is correct."));
            return;
        }

        bool isNineDigits = identifier.All(char.IsAsciiDigit) && identifier.Length == 9;
        if (isNineDigits)
        {
            // A nine-digit value that fails the checksum is an error; it is not reinterpreted as
            // an employee id.
            if (!IsValidTfn(identifier))
            {
                issues.Add(Error(PaydaySuperBlockReason.TfnInvalid,
                    $"Employee TFN '{identifier}' fails the TFN check."));
            }
        }
        else
        {
            issues.Add(Warning(
                $"Employee identifier '{identifier}' is not a nine digit TFN and will be treated as an employee id."));
        }
    }

    /// <summary>
    /// Fields that plausibly hold the employee's identifier (the member number) must not match
    /// the fields that hold other personal data (phone numbers, TFN), and phone fields must not
    /// hold a TFN.
    /// </summary>
    private static void ValidateIdentifierCrossChecks(SaffEmployee employee, List<SaffValidationIssue> issues)
    {
        // The member number is trimmed, so only embedded whitespace is caught below. Comparisons
        // use digits only, ignoring letters and punctuation: a member number of 'M-123456782'
        // reduces to '123456782' and is flagged if that is the TFN.
        string memberNumber = (employee.FundMemberNumber ?? "").Trim();
        string memberDigits = DigitsOf(memberNumber);
        string mobileDigits = DigitsOf(employee.PhoneMobile);
        string landlineDigits = DigitsOf(employee.PhoneLandline);

        string tfn = (employee.TfnOrEmployeeId ?? "").Replace(" ", "");
        // hasRealTfn excludes special codes and any identifier that is not nine digits, so those
        // values never trigger the TFN-equality errors below.
        bool hasRealTfn = tfn.Length == 9 && tfn.All(char.IsAsciiDigit) && !SpecialTfnCodes.Contains(tfn);

        // A member number with embedded whitespace is not a valid identifier.
        if (memberNumber.Any(char.IsWhiteSpace))
        {
            issues.Add(Error(PaydaySuperBlockReason.MemberNumberInvalid,
                $"Member number '{memberNumber}' contains whitespace; identifiers must not contain embedded "
                + "spaces, and this value may not be a member number at all."));
        }

        if (hasRealTfn && memberDigits.Length > 0 && memberDigits == tfn)
        {
            issues.Add(Error(PaydaySuperBlockReason.MemberNumberInvalid,
                "Member number is the employee's TFN; the fund member number is a different identifier."));
        }

        // The length guard stops a member number with no digits from matching a blank phone field,
        // since both would reduce to an empty string.
        if (memberDigits.Length > 0 && (memberDigits == mobileDigits || memberDigits == landlineDigits))
        {
            issues.Add(Error(PaydaySuperBlockReason.MemberNumberInvalid,
                "Member number matches the employee's phone number; a phone number appears to have been "
                + "entered as the member number."));
        }

        if (hasRealTfn)
        {
            // Only reached when the identifier is a genuine nine-digit TFN.
            if (mobileDigits == tfn || landlineDigits == tfn)
            {
                issues.Add(Error(PaydaySuperBlockReason.EmployeePhoneInvalid,
                    "Employee phone number is the employee's TFN; remove the TFN from the phone field."));
            }
        }

        // A nine-digit phone number is not a valid Australian phone number. The ATO special TFN
        // codes and the employee's own TFN (already reported above) are exempt.
        void CheckPhoneForTfnSignature(string digits, string label)
        {
            // Phone numbers of any other length are skipped entirely; for example, '0412 345 678'
            // has ten digits. Special codes are skipped as well.
            if (digits.Length != 9 || SpecialTfnCodes.Contains(digits))
            {
                return;
            }
            // Skipped so that the same value is not reported a second time alongside the
            // EmployeePhoneInvalid error above.
            if (hasRealTfn && digits == tfn)
            {
                return;
            }
            // A nine-digit phone that passes the TFN checksum is treated as a misplaced TFN and
            // blocks export; one that fails the checksum only draws a warning.
            if (IsValidTfn(digits))
            {
                issues.Add(Error(PaydaySuperBlockReason.EmployeePhoneInvalid,
                    $"Employee {label} number passes the TFN check; a TFN appears to be in the phone field. "
                    + "Correct or clear the phone number."));
                return;
            }
            issues.Add(Warning(
                $"Employee {label} number '{digits}' is nine digits, which is not a valid Australian phone number."));
        }

        // Mobile and landline are checked independently, so each can add its own issue.
        CheckPhoneForTfnSignature(mobileDigits, "mobile");
        CheckPhoneForTfnSignature(landlineDigits, "landline");
    }

    /// <summary>
    /// A null value gives an empty string, and every character that is not an ASCII digit is
    /// dropped.
    /// </summary>
    private static string DigitsOf(string? value) =>
        new((value ?? "").Where(char.IsAsciiDigit).ToArray());

    private static void ValidateEmployeeAddress(SaffEmployee employee, List<SaffValidationIssue> issues)
    {
        // Country is compared after trimming and without regard to case, so ' au ' counts as
        // Australian. Only Australian addresses also require postcode and state.
        bool isAu = string.Equals((employee.CountryCode ?? "").Trim(), "au",
            StringComparison.OrdinalIgnoreCase);
        bool missing = string.IsNullOrWhiteSpace(employee.AddressLine1)
            || string.IsNullOrWhiteSpace(employee.Suburb)
            || string.IsNullOrWhiteSpace(employee.CountryCode)
            || string.IsNullOrWhiteSpace(employee.AddressUsageCode)
            || (isAu && (string.IsNullOrWhiteSpace(employee.Postcode) || string.IsNullOrWhiteSpace(employee.StateCode)));

        // Any number of missing parts yields a single error.
        if (missing)
        {
            issues.Add(Error(PaydaySuperBlockReason.EmployeeAddressMissing,
                "Employee residential address is incomplete."));
        }
    }

    private static void ValidateContribution(
        SaffContribution contribution, bool negativesSupported, List<SaffValidationIssue> issues)
    {
        // A missing date and an inverted range are mutually exclusive here, and equal start and
        // end dates pass. This check does not return early, so date errors and amount errors can
        // both appear on one line.
        if (contribution.PayPeriodStartDate == null || contribution.PayPeriodEndDate == null)
        {
            issues.Add(Error(null, "Pay period start and end dates are required."));
        }
        else if (contribution.PayPeriodEndDate < contribution.PayPeriodStartDate)
        {
            issues.Add(Error(null, "Pay period end date is before the start date."));
        }

        // The method returns early on a zero Total, so a zero-total line reports only ZeroAmount
        // even if some of its individual amounts are negative.
        if (!contribution.HasAnyAmount || contribution.Total == 0)
        {
            issues.Add(Error(PaydaySuperBlockReason.ZeroAmount,
                "Contribution line has no non-zero amounts."));
            return;
        }

        // A negative total blocks export even when negativesSupported is true.
        if (contribution.Total < 0)
        {
            issues.Add(Error(PaydaySuperBlockReason.NegativeAmount,
                "Contribution total is negative."));
        }
        else if (!negativesSupported)
        {
            // Negative values are not permitted unless the header declares support.
            decimal?[] amounts =
            [
                contribution.SuperGuaranteeAmount,
                contribution.AwardOrProductivityAmount,
                contribution.PersonalContributionsAmount,
                contribution.SalarySacrificedAmount,
                contribution.VoluntaryAmount,
                contribution.SpouseContributionsAmount,
                contribution.ChildContributionsAmount,
                contribution.OtherThirdPartyContributionsAmount
            ];
            // Null amounts compare false, so only amounts that are present and negative count. A
            // line with a positive Total but a VoluntaryAmount of -20 is blocked here when
            // negatives are unsupported and passes when they are supported.
            if (amounts.Any(amount => amount < 0))
            {
                issues.Add(Error(PaydaySuperBlockReason.NegativeAmount,
                    "Contribution has a negative amount but the file header declares negatives unsupported."));
            }
        }
    }

    private static void RequireValue(List<SaffValidationIssue> issues, string? value, string label)
    {
        // Whitespace-only values count as missing, and the resulting error carries no block
        // reason.
        if (string.IsNullOrWhiteSpace(value))
        {
            issues.Add(Error(null, $"{label} is missing."));
        }
    }

    /// <summary>
    /// Errors may carry a block reason or null, while Warning always passes null, so warnings never
    /// carry a reason.
    /// </summary>
    private static SaffValidationIssue Error(
        PaydaySuperBlockReason? reason, string message) =>
        new(SaffValidationSeverity.Error, reason, message);

    private static SaffValidationIssue Warning(string message) =>
        new(SaffValidationSeverity.Warning, null, message);

    /// <summary>ATO TFN placeholders that may legitimately appear on many lines.</summary>
    private static readonly string[] SpecialTfnCodes = ["000000000", "111111111", "333333333", "444444444"];

    /// <summary>
    /// ABN check, weights 10,1,3,5,7,9,11,13,15,17,19 with the leading digit reduced by 1.
    /// </summary>
    private static readonly int[] AbnWeights = [10, 1, 3, 5, 7, 9, 11, 13, 15, 17, 19];

    /// <summary>TFN check, weights 1,4,3,7,5,8,6,9,10.</summary>
    private static readonly int[] TfnWeights = [1, 4, 3, 7, 5, 8, 6, 9, 10];

    public static bool IsValidAbn(string? abn)
    {
        // Only spaces are removed, so an ABN written with hyphens fails the length test.
        string digits = (abn ?? "").Replace(" ", "");
        if (digits.Length != 11 || !digits.All(char.IsAsciiDigit))
        {
            return false;
        }

        int sum = 0;
        for (int i = 0; i < 11; i++)
        {
            int digit = digits[i] - '0';
            if (i == 0)
            {
                // The first digit is reduced by 1 before weighting, so a leading '1' contributes 0
                // and a leading '0' contributes -10.
                digit -= 1;
            }
            sum += digit * AbnWeights[i];
        }
        // Trace: '10000000000' gives 0×10 plus ten zero terms, so the sum is 0 and the ABN is
        // valid. With a leading 0 the first term is -10; C#'s % keeps the sign, so -10 % 89 is -10
        // and that ABN fails.
        return sum % 89 == 0;
    }

    public static bool IsValidTfn(string? tfn)
    {
        string digits = (tfn ?? "").Replace(" ", "");
        if (digits.Length != 9 || !digits.All(char.IsAsciiDigit))
        {
            return false;
        }

        int sum = 0;
        for (int i = 0; i < 9; i++)
        {
            sum += (digits[i] - '0') * TfnWeights[i];
        }
        // Trace: '123456782' gives 1+8+9+28+25+48+42+72+20 = 253, which is 23×11, so the remainder
        // is 0 and it passes.
        return sum % 11 == 0;
    }

    /// <summary>
    /// Uses the same space stripping as the identifier checks, so '111 111 111' is recognised as a
    /// special code.
    /// </summary>
    public static bool IsSpecialTfnCode(string? tfn) =>
        SpecialTfnCodes.Contains((tfn ?? "").Replace(" ", ""));
}
