/*
 * Turns a SaffContributionFile into comma-separated text with CRLF line endings. Write emits a
 * header row of label and value pairs, then two fixed rows of group labels and column names, then
 * one row per contribution line numbered from 1. Each data row starts as SaffLayout.ColumnCount
 * empty strings, BuildLineCells fills the positions named in SaffColumn, and WriteRow passes every
 * cell through Sanitize and then EscapeCell before joining them with commas. Identifier fields
 * lose all whitespace, optional text becomes empty when null, and dates and amounts use fixed
 * invariant formats.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Talredex.Super.Saff
{
    public static class SaffWriter
    {
        /// <summary>
        /// Four-digit year, then two-digit month and day, separated by dashes; formatting uses the
        /// invariant culture, so the host locale cannot change separators or digits.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd";

        public static string Write(SaffContributionFile file)
        {
            StringBuilder output = new();

            // Row order is fixed: file header, group-label row, column-name row, then data; every
            // row, the last one included, ends with CRLF.
            output.Append(WriteRow(BuildFileHeaderCells(file.Header)));
            output.Append("\r\n");

            // The two fixed rows are appended verbatim rather than through WriteRow, so they are
            // neither sanitized nor escaped, and their column count is set by these literals, not
            // by SaffLayout.ColumnCount.
            output.Append("LINE ID,HEADER,,,,SENDER,,,,,,,PAYER,,,,,PAYEE/RECEIVER,,,,,,,,,,,,EMPLOYER,,,,SUPER FUND MEMBER COMMON,,,,,,,,,,,,,,,,,,,,,,,,SUPER FUND MEMBER CONTRIBUTIONS,,,,,,,,,,SUPER FUND MEMBER REGISTRATION,,,,,,,,,,,,,,,,DEFINED BENEFITS CONTRIBUTIONS,,,,,,,,,,,,,,,,DEFINED BENEFITS REGISTRATION,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,,");
            output.Append("\r\n");

            output.Append("ID,SourceEntityID,SourceEntityIDType,SourceElectronicServiceAddress,ElectronicErrorMessaging,ABN,Organisational Name Text,Family Name,Given Name,Other Given Name,E-mail Address Text,Telephone Minimal Number,ABN,Organisational Name Text,BSB Number,Account Number,Account Name Text,ABN,USI,Organisational Name Text,TargetElectronicServiceAddress,Payment Method Code,Transaction Date,Payment/Customer Reference Number,Bpay Biller Code,Payment Amount,BSB Number,Account Number,Account Name Text,ABN,Location ID,Organisational Name Text,Superannuation Fund Generated Employer Identifier,TFN ,Person Name Title Text,Person Name Suffix text,Family Name,Given Name,Other Given Name,Sex Code,Birth Date,Address Usage Code,Address Details Line 1 Text,Address Details Line 2 Text,Address Details Line 3 Text,Address Details Line 4 Text,Locality Name Text,Postcode Text,State or Territory Code,Country Code,E-mail Address Text,Telephone Minimal Number Landline,Telephone Minimal Number Mobile,Member Client Identifier,Payroll Number Identifier,Employment End Date,Employment End Reason Text,Pay Period Start Date,Pay Period End Date,Superannuation Guarantee Amount,Award or Productivity Amount,Personal Contributions Amount,Salary Sacrificed Amount,Voluntary Amount,Spouse Contributions Amount,Child Contributions Amount,Other Third Party Contributions Amount,Employment Start Date,At Work Indicator,Annual Salary for Benefits Amount,Annual Salary for Contributions Amount,Annual Salary for Contributions Effective Start Date,Annual Salary for Contributions Effective End Date,Annual Salary for Insurance Amount,Weekly Hours Worked Number,Occupation Description,Insurance Opt Out Indicator,Fund Registration Date,Benefit Category Text,Employment Status Code,Super Contribution Commence Date,Super Contribution Cease Date,Member Registration Amendment Reason Text,Defined Benefit Member Pre Tax Contribution,Defined Benefit Member Post Tax Contribution,Defined Benefit Employer Contribution,Defined Benefit Notional Member Pre Tax Contribution,Defined Benefit Notional Member Post Tax Contribution,Defined Benefit Notional Employer Contribution,Ordinary Time Earnings,Actual Periodic Salary or Wages Earned,Superannuable Allowances Paid,Notional Superannuable Allowances,Service Fraction,Service Fraction Effective Date,Full Time Hours,Contracted Hours,Actual Hours Paid,Employee Location Identifier,Service Fraction,Service Fraction Start Date,Service Fraction End Date,Defined Benefit Employer Rate,Defined Benefit Employer Rate Start Date,Defined Benefit Employer Rate End Date,Defined Benefit Member Rate,Defined Benefit Member Rate Start Date,Defined Benefit Member Rate End Date,Defined Benefit Annual Salary 1,Defined Benefit Annual Salary 1 Start Date,Defined Benefit Annual Salary 1 End Date,Defined Benefit Annual Salary 2,Defined Benefit Annual Salary 2 Start Date,Defined Benefit Annual Salary 2 End Date,Defined Benefit Annual Salary 3,Defined Benefit Annual Salary 3 Start Date,Defined Benefit Annual Salary 3 End Date,Defined Benefit Annual Salary 4,Defined Benefit Annual Salary 4 Start Date,Defined Benefit Annual Salary 4 End Date,Defined Benefit Annual Salary 5,Defined Benefit Annual Salary 5 Start Date,Defined Benefit Annual Salary 5 End Date,Leave Without Pay Code,Leave Without Pay Code Start Date,Leave Without Pay Code End Date,Annual Salary for Insurance Effective Date,Annual Salary for Benefits Effective Date,Employee Status Effective Date,Employee Benefit Category Effective Date,Employee Location Identifier,Employee Location Identifier Start Date,Employee Location Identifier End Date");
            output.Append("\r\n");

            // Line ids are one-based: the line at index 0 is written with id 1.
            for (int index = 0; index < file.Lines.Count; index++)
            {
                output.Append(WriteRow(BuildLineCells(file.Lines[index], index + 1)));
                output.Append("\r\n");
            }

            return output.ToString();
        }

        /// <summary>
        /// Places four label and value pairs in cells 0 to 7 and leaves the rest empty. Version and
        /// FileId are assigned without a fallback and Sanitize reads each cell's Length, so both
        /// must be non-null.
        /// </summary>
        public static string[] BuildFileHeaderCells(SaffFileHeader header)
        {
            string[] cells = EmptyRow();
            cells[0] = "VERSION";
            cells[1] = header.Version;
            cells[2] = "NEGATIVES SUPPORTED";
            // Written as lowercase true or false rather than bool.ToString's True or False.
            cells[3] = header.NegativesSupported ? "true" : "false";
            cells[4] = "FILE ID";
            cells[5] = header.FileId;
            cells[6] = "Message Action Type";
            cells[7] = header.MessageActionType.ToString();
            return cells;
        }

        /// <summary>
        /// Fills one contribution row, and any cell without a SaffColumn entry stays empty. Fields
        /// assigned without ?? or StripWhitespace (the organisation and contact names,
        /// ContactEmail, BankAccountName, PaymentMethodCode, the employee names, AddressUsageCode
        /// and PayrollEmployeeNumber) must be non-null, because Sanitize dereferences every cell.
        /// </summary>
        public static string[] BuildLineCells(SaffContributionLine line, int lineId)
        {
            string[] cells = EmptyRow();
            cells[0] = lineId.ToString(CultureInfo.InvariantCulture);

            // StripWhitespace removes every whitespace character, so an ABN given as "12 345 678
            // 901" is written as "12345678901", and null becomes an empty cell.
            cells[SaffColumn.SenderAbn] = StripWhitespace(line.Sender.Abn);
            cells[SaffColumn.SenderOrganisationName] = line.Sender.OrganisationName;
            cells[SaffColumn.SenderContactFamilyName] = line.Sender.ContactFamilyName;
            cells[SaffColumn.SenderContactGivenName] = line.Sender.ContactGivenName;
            cells[SaffColumn.SenderContactOtherGivenName] = line.Sender.ContactOtherGivenName ?? "";
            cells[SaffColumn.SenderContactEmail] = line.Sender.ContactEmail;
            cells[SaffColumn.SenderContactPhone] = StripWhitespace(line.Sender.ContactPhone);

            cells[SaffColumn.PayerAbn] = StripWhitespace(line.Payer.Abn);
            cells[SaffColumn.PayerOrganisationName] = line.Payer.OrganisationName;
            cells[SaffColumn.PayerBsb] = StripWhitespace(line.Payer.Bsb);
            cells[SaffColumn.PayerAccountNumber] = StripWhitespace(line.Payer.AccountNumber);
            cells[SaffColumn.PayerBankAccountName] = line.Payer.BankAccountName;

            cells[SaffColumn.FundAbn] = StripWhitespace(line.Fund.Abn);
            cells[SaffColumn.FundUsi] = StripWhitespace(line.Fund.Usi);
            cells[SaffColumn.FundOrganisationName] = line.Fund.OrganisationName ?? "";
            cells[SaffColumn.SmsfElectronicServiceAddress] = line.Fund.SmsfElectronicServiceAddress ?? "";
            cells[SaffColumn.PaymentMethodCode] = line.Fund.PaymentMethodCode;
            cells[SaffColumn.PaymentDate] = FormatDate(line.Fund.PaymentDate);
            cells[SaffColumn.PaymentReferenceNumber] = line.Fund.PaymentReferenceNumber ?? "";
            cells[SaffColumn.BpayBillerCode] = line.Fund.BpayBillerCode ?? "";
            cells[SaffColumn.PaymentAmount] = FormatAmount(line.Fund.PaymentAmount);
            cells[SaffColumn.SmsfBsb] = StripWhitespace(line.Fund.SmsfBsb);
            cells[SaffColumn.SmsfAccountNumber] = StripWhitespace(line.Fund.SmsfAccountNumber);
            cells[SaffColumn.SmsfAccountName] = line.Fund.SmsfAccountName ?? "";

            cells[SaffColumn.EmployerAbn] = StripWhitespace(line.Employer.Abn);
            cells[SaffColumn.EmployerLocationId] = line.Employer.LocationId ?? "";
            cells[SaffColumn.EmployerOrganisationName] = line.Employer.OrganisationName;
            cells[SaffColumn.FundGeneratedEmployerId] = line.Employer.FundGeneratedEmployerId ?? "";

            cells[SaffColumn.EmployeeTfnOrId] = StripWhitespace(line.Employee.TfnOrEmployeeId);
            cells[SaffColumn.EmployeeNameTitle] = line.Employee.NameTitle ?? "";
            cells[SaffColumn.EmployeeNameSuffix] = line.Employee.NameSuffix ?? "";
            cells[SaffColumn.EmployeeFamilyName] = line.Employee.FamilyName;
            cells[SaffColumn.EmployeeGivenName] = line.Employee.GivenName;
            cells[SaffColumn.EmployeeOtherGivenName] = line.Employee.OtherGivenName ?? "";
            // Writes the Sex value's underlying number rather than its name, so a member whose
            // value is 2 is written as "2"; a missing value leaves the cell empty.
            cells[SaffColumn.EmployeeSexCode] = line.Employee.Sex.HasValue ? ((int)line.Employee.Sex.Value).ToString(CultureInfo.InvariantCulture) : "";
            cells[SaffColumn.EmployeeBirthDate] = FormatDate(line.Employee.BirthDate);
            cells[SaffColumn.EmployeeAddressUsageCode] = line.Employee.AddressUsageCode;
            cells[SaffColumn.EmployeeAddressLine1] = line.Employee.AddressLine1 ?? "";
            cells[SaffColumn.EmployeeAddressLine2] = line.Employee.AddressLine2 ?? "";
            cells[SaffColumn.EmployeeAddressLine3] = line.Employee.AddressLine3 ?? "";
            cells[SaffColumn.EmployeeAddressLine4] = line.Employee.AddressLine4 ?? "";
            cells[SaffColumn.EmployeeSuburb] = line.Employee.Suburb ?? "";
            cells[SaffColumn.EmployeePostcode] = line.Employee.Postcode ?? "";
            cells[SaffColumn.EmployeeStateCode] = line.Employee.StateCode ?? "";
            cells[SaffColumn.EmployeeCountryCode] = line.Employee.CountryCode ?? "";
            cells[SaffColumn.EmployeeEmail] = line.Employee.Email ?? "";
            cells[SaffColumn.EmployeePhoneLandline] = StripWhitespace(line.Employee.PhoneLandline);
            cells[SaffColumn.EmployeePhoneMobile] = StripWhitespace(line.Employee.PhoneMobile);
            cells[SaffColumn.EmployeeFundMemberNumber] = line.Employee.FundMemberNumber ?? "";
            cells[SaffColumn.EmployeePayrollNumber] = line.Employee.PayrollEmployeeNumber;
            cells[SaffColumn.EmploymentEndDate] = FormatDate(line.Employee.EmploymentEndDate);
            cells[SaffColumn.EmploymentEndReason] = line.Employee.EmploymentEndReason ?? "";

            cells[SaffColumn.PayPeriodStartDate] = FormatDate(line.Contribution.PayPeriodStartDate);
            cells[SaffColumn.PayPeriodEndDate] = FormatDate(line.Contribution.PayPeriodEndDate);
            cells[SaffColumn.SuperGuaranteeAmount] = FormatAmount(line.Contribution.SuperGuaranteeAmount);
            cells[SaffColumn.AwardOrProductivityAmount] = FormatAmount(line.Contribution.AwardOrProductivityAmount);
            cells[SaffColumn.PersonalContributionsAmount] = FormatAmount(line.Contribution.PersonalContributionsAmount);
            cells[SaffColumn.SalarySacrificedAmount] = FormatAmount(line.Contribution.SalarySacrificedAmount);
            cells[SaffColumn.VoluntaryAmount] = FormatAmount(line.Contribution.VoluntaryAmount);
            cells[SaffColumn.SpouseContributionsAmount] = FormatAmount(line.Contribution.SpouseContributionsAmount);
            cells[SaffColumn.ChildContributionsAmount] = FormatAmount(line.Contribution.ChildContributionsAmount);
            cells[SaffColumn.OtherThirdPartyContributionsAmount] = FormatAmount(line.Contribution.OtherThirdPartyContributionsAmount);

            return cells;
        }

        /// <summary>
        /// A null date gives an empty cell, and a present one is written year first with
        /// zero-padded month and day.
        /// </summary>
        public static string FormatDate(DateOnly? date) =>
            date?.ToString(DateFormat, CultureInfo.InvariantCulture) ?? "";

        /// <summary>
        /// Always two decimals, with no group separator and an invariant decimal point: 1234.5
        /// gives "1234.50", -3 gives "-3.00", and null gives an empty cell.
        /// </summary>
        public static string FormatAmount(decimal? amount) =>
            amount?.ToString("0.00", CultureInfo.InvariantCulture) ?? "";

        /// <summary>
        /// Starting every cell as an empty string means unset columns are written as nothing
        /// between commas, and Sanitize never sees null for them.
        /// </summary>
        private static string[] EmptyRow()
        {
            string[] cells = new string[SaffLayout.ColumnCount];
            System.Array.Fill(cells, "");
            return cells;
        }

        /// <summary>
        /// Sanitize runs before EscapeCell, so commas, tabs, CR and LF are already gone by the time
        /// cells are escaped, and only a double quote can still cause a cell to be quoted.
        /// </summary>
        private static string WriteRow(string[] cells) =>
            string.Join(",", cells.Select(Sanitize).Select(EscapeCell));

        /// <summary>
        /// char.IsWhiteSpace also matches tabs, line breaks and other Unicode spaces, not only the
        /// plain space.
        /// </summary>
        private static string StripWhitespace(string value) =>
            value == null ? "" : new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());

        /// <summary>
        /// Collapses each run of spaces, tabs, CR, LF and commas into one space and drops such
        /// characters at either end, so "  Smith,  Jones " becomes "Smith Jones". Other whitespace,
        /// such as a non-breaking space, passes through unchanged.
        /// </summary>
        private static string Sanitize(string value)
        {
            if (value.Length == 0)
            {
                return value;
            }

            // The fast path returns the input as is when it has no edge space, no double space and
            // none of the separator characters, so ordinary values skip the rebuild.
            if (value[0] != ' ' && value[^1] != ' ' && !value.Contains("  ") &&
                !value.Any(c => c is '\t' or '\n' or '\r' or ','))
            {
                return value;
            }

            StringBuilder builder = new(value.Length);
            bool pendingSpace = false;
            foreach (char c in value)
            {
                if (c is '\t' or '\n' or '\r' or ' ' or ',')
                {
                    // A pending space is set only after kept text, so leading separators vanish; a
                    // trailing separator sets the flag, but no character follows to emit it.
                    pendingSpace = builder.Length > 0;
                    continue;
                }

                if (pendingSpace)
                {
                    builder.Append(' ');
                    pendingSpace = false;
                }

                builder.Append(c);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Quotes a cell only when it holds a comma, double quote, CR or LF, doubling any inner
        /// quotes: Bob "B" Ltd becomes "Bob ""B"" Ltd".
        /// </summary>
        private static string EscapeCell(string value)
        {
            if (value.Length == 0)
            {
                return value;
            }

            if (!value.Contains(',') && !value.Contains('"') && !value.Contains('\r') && !value.Contains('\n'))
            {
                return value;
            }

            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
