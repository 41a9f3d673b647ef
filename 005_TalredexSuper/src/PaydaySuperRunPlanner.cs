/*
 * Turns a build command, an employer context, per-employee liability lines and employee profiles
 * into a payday super run plan, with one line for each liability whose net amount is nonzero. Plan
 * maps the employer once into SAFF sender, payer and employer records and validates them. It then
 * walks the liabilities in employee-id order, pairing each with its profile and producing either
 * an included line that carries a SAFF contribution line or a blocked line with a reason. Amounts
 * already submitted are netted out of the contribution components before the employee line is
 * validated. The run status is decided last, from the employer issues and the count of included
 * lines.
 */
using System.Security.Cryptography;
using System.Text;
using Talredex.Super.Saff;

namespace Talredex.Super;

/// <summary>
/// The planner's result. The count and total properties recompute over Lines on each access, and
/// "excluded" means any status other than Included, so blocked lines land there. The totals sum
/// TotalContributionAmount, which is the net amount after prior submissions.
/// </summary>
public record PaydaySuperRunPlan(
    Guid RunGuid,
    int ContractorId,
    PaydaySuperRunType RunType,
    DateOnly? AnchorPayPeriodStart,
    DateOnly? AnchorPayPeriodEnd,
    DateOnly LiabilityStartDate,
    DateOnly LiabilityEndDate,
    DateOnly PaymentDate,
    PaydaySuperRunStatus Status,
    IReadOnlyList<SaffValidationIssue> EmployerIssues,
    IReadOnlyList<PaydaySuperRunLinePlan> Lines)
{
    public int IncludedEmployeeCount => Lines.Count(l => l.Status == PaydaySuperLineStatus.Included);
    public int ExcludedEmployeeCount => Lines.Count(l => l.Status != PaydaySuperLineStatus.Included);
    public decimal IncludedTotal => Lines.Where(l => l.Status == PaydaySuperLineStatus.Included).Sum(l => l.TotalContributionAmount);
    public decimal ExcludedTotal => Lines.Where(l => l.Status != PaydaySuperLineStatus.Included).Sum(l => l.TotalContributionAmount);
    /// <summary>
    /// Only Error severity counts, the same test DetermineStatus uses, so warnings alone never set
    /// this flag.
    /// </summary>
    public bool HasEmployerErrors => EmployerIssues.Any(i => i.Severity == SaffValidationSeverity.Error);
}

public static class PaydaySuperRunPlanner
{
    /// <summary>
    /// RunGuid is taken from the command's MessageGuid. The status can only be computed after every
    /// line has been planned, because it depends on the included count.
    /// </summary>
    public static PaydaySuperRunPlan Plan(
        BuildPaydaySuperRunCommand command,
        PaydaySuperEmployerContext employer,
        IReadOnlyList<SuperLiabilityLine> liabilities,
        IReadOnlyList<SuperEmployeeProfile> profiles)
    {
        var (sender, payer, saffEmployer) = MapEmployer(employer);
        IReadOnlyList<SaffValidationIssue> employerIssues =
            SaffValidator.ValidateEmployerContext(sender, payer, saffEmployer);

        // ToDictionary throws on a duplicate EmployeeId, so profiles must hold at most one entry
        // per employee.
        var profileMap = profiles.ToDictionary(profile => profile.EmployeeId);
        // Normalised once here so MapFund can compare each employee's normalised USI against it.
        string defaultFundUsi = SaffNormalize.Usi(employer.DefaultFundUsi);

        var lines = new List<PaydaySuperRunLinePlan>();
        // Sorting by EmployeeId makes the line order independent of the order the liabilities
        // arrive in.
        foreach (SuperLiabilityLine liability in liabilities.OrderBy(l => l.EmployeeId))
        {
            // A fully-funded liability would only add a zero line, so skip it.
            if (liability.NetContributionAmount == 0m)
            {
                continue;
            }

            // A missing profile leaves profile null rather than skipping the liability; PlanLine
            // turns that case into a blocked line.
            profileMap.TryGetValue(liability.EmployeeId, out SuperEmployeeProfile? profile);
            lines.Add(PlanLine(command, sender, payer, saffEmployer, liability, profile, defaultFundUsi));
        }

        PaydaySuperRunStatus status = DetermineStatus(employerIssues, lines);
        return new PaydaySuperRunPlan(
            command.MessageGuid,
            command.ContractorId,
            command.RunType,
            command.AnchorPayPeriodStart,
            command.AnchorPayPeriodEnd,
            command.LiabilityStartDate,
            command.LiabilityEndDate,
            command.PaymentDate,
            status,
            employerIssues,
            lines);
    }

    /// <summary>
    ///     The employer context keeps one ContactName; the SAFF Sender wants first/last. Split on the last space.
    /// </summary>
    public static (string GivenName, string FamilyName) SplitContactName(string? contactName)
    {
        // Worked cases: "Ann Lee Ng" splits at the last space into ("Ann Lee", "Ng"), a single
        // word "Ng" gives ("Ng", ""), and null or blank gives ("", ""). Trimming the left part
        // absorbs doubled spaces, so "Ann  Ng" gives ("Ann", "Ng").
        string trimmed = (contactName ?? "").Trim();
        if (trimmed.Length == 0) return ("", "");

        int split = trimmed.LastIndexOf(' ');
        return split < 0
            ? (trimmed, "")
            : (trimmed[..split].Trim(), trimmed[(split + 1)..]);
    }

    /// <summary>
    /// Checks run in a fixed order: missing profile, then a negative net amount, then SAFF
    /// validation errors. Only a liability that passes all three becomes Included. The negative
    /// check must come before NetContribution, whose netting only subtracts down to zero.
    /// </summary>
    private static PaydaySuperRunLinePlan PlanLine(
        BuildPaydaySuperRunCommand command,
        SaffSender sender,
        SaffPayer payer,
        SaffEmployer saffEmployer,
        SuperLiabilityLine liability,
        SuperEmployeeProfile? profile,
        string defaultFundUsi)
    {
        if (profile == null)
        {
            // This block carries no reason enum, and the display name falls back to the employee
            // id because there is no profile to read a name from.
            return BlockedLine(liability, $"Employee {liability.EmployeeId}", null,
                null, "Employee profile was not found.");
        }

        string displayName = BuildDisplayName(profile);

        if (liability.NetContributionAmount < 0m)
        {
            // Something previously submitted exceeds the current liability (net negative); flag it for review.
            return BlockedLine(liability, displayName, profile, PaydaySuperBlockReason.NegativeAmount,
                $"Previously submitted ({liability.PreviouslySubmittedAmount:0.00}) exceeds the current liability ({liability.TotalLiabilityAmount:0.00}); the source payslips have likely changed.");
        }

        SaffContribution contribution = NetContribution(liability);

        var saffLine = new SaffContributionLine(sender, payer,
            MapFund(profile, command.PaymentDate, defaultFundUsi),
            saffEmployer, MapEmployee(profile, liability), contribution);

        // Employer issues are not re-added here; they are reported once, at run level.
        IReadOnlyList<SaffValidationIssue> issues = SaffValidator.ValidateEmployeeLine(saffLine);
        var errors = issues.Where(i => i.Severity == SaffValidationSeverity.Error).ToList();
        IEnumerable<SaffValidationIssue> ordered = errors.Concat(issues.Where(i => i.Severity != SaffValidationSeverity.Error));
        // Errors are placed before warnings in the joined message. An included line keeps this
        // message when it has only warnings, and the message is null when there are no issues at
        // all.
        string? message = issues.Count == 0 ? null : string.Join(" ", ordered.Select(i => i.Message));

        if (errors.Count > 0)
        {
            // The reason is the first non-null BlockReason among the errors, and it may be null if
            // none carries one. The built SAFF line is kept so the failing data can be inspected.
            return BlockedLine(liability, displayName, profile,
                errors.Select(e => e.BlockReason).FirstOrDefault(r => r != null),
                message, saffLine);
        }

        // Component amounts come from the netted contribution, with null components mapped back to
        // 0, while SuperFundUsi is the profile's raw value, not the normalised one.
        return new PaydaySuperRunLinePlan(
            EmployeeId: liability.EmployeeId,
            EmployeePayrollId: liability.PayrollId,
            EmployeeDisplayName: displayName,
            Status: PaydaySuperLineStatus.Included,
            InclusionDecision: PaydaySuperInclusionDecision.Included,
            BlockSource: null,
            BlockReason: null,
            BlockMessage: message,
            TfnProvided: HasRealTfn(profile.TaxFileNumber),
            TfnHash: HashTfn(profile.TaxFileNumber),
            SuperFundName: profile.SuperFundName,
            SuperFundUsi: profile.SuperFundUsi,
            SuperFundMemberNumber: profile.SuperFundMemberNumber,
            SuperGuaranteeAmount: contribution.SuperGuaranteeAmount ?? 0,
            SalarySacrificeAmount: contribution.SalarySacrificedAmount ?? 0,
            EmployerAdditionalAmount: contribution.VoluntaryAmount ?? 0,
            OtherContributionAmount: contribution.OtherThirdPartyContributionsAmount ?? 0,
            TotalLiabilityAmount: liability.TotalLiabilityAmount,
            PreviouslySubmittedAmount: liability.PreviouslySubmittedAmount,
            TotalContributionAmount: liability.NetContributionAmount,
            SourcePayslipIds: liability.SourcePayslipIds,
            SourcePayPeriodStart: liability.SourcePayPeriodStart,
            SourcePayPeriodEnd: liability.SourcePayPeriodEnd,
            SaffLine: saffLine);
    }

    /// <summary>
    /// Unlike an included line, the component amounts here are the gross liability components,
    /// while TotalContributionAmount is still the net amount. SaffLine is set only when the block
    /// came from validation errors.
    /// </summary>
    private static PaydaySuperRunLinePlan BlockedLine(
        SuperLiabilityLine liability,
        string displayName,
        SuperEmployeeProfile? profile,
        PaydaySuperBlockReason? blockReason,
        string? blockMessage,
        SaffContributionLine? saffLine = null)
    {
        return new PaydaySuperRunLinePlan(
            EmployeeId: liability.EmployeeId,
            EmployeePayrollId: liability.PayrollId,
            EmployeeDisplayName: displayName,
            Status: PaydaySuperLineStatus.Blocked,
            InclusionDecision: PaydaySuperInclusionDecision.ExcludedSystem,
            BlockSource: PaydaySuperBlockSource.Talredex,
            BlockReason: blockReason,
            BlockMessage: blockMessage,
            TfnProvided: HasRealTfn(profile?.TaxFileNumber),
            TfnHash: HashTfn(profile?.TaxFileNumber),
            SuperFundName: profile?.SuperFundName,
            SuperFundUsi: profile?.SuperFundUsi,
            SuperFundMemberNumber: profile?.SuperFundMemberNumber,
            SuperGuaranteeAmount: liability.SuperGuaranteeAmount,
            SalarySacrificeAmount: liability.SalarySacrificeAmount,
            EmployerAdditionalAmount: liability.EmployerAdditionalAmount,
            OtherContributionAmount: liability.OtherContributionAmount,
            TotalLiabilityAmount: liability.TotalLiabilityAmount,
            PreviouslySubmittedAmount: liability.PreviouslySubmittedAmount,
            TotalContributionAmount: liability.NetContributionAmount,
            SourcePayslipIds: liability.SourcePayslipIds,
            SourcePayPeriodStart: liability.SourcePayPeriodStart,
            SourcePayPeriodEnd: liability.SourcePayPeriodEnd,
            SaffLine: saffLine);
    }

    // ---- mapping ----

    private static (SaffSender Sender, SaffPayer Payer, SaffEmployer Employer) MapEmployer(PaydaySuperEmployerContext employer)
    {
        (string given, string family) = SplitContactName(employer.ContactName);
        // Null ABN, email and phone become empty strings; the split contact name fills the family
        // and given fields, and OrganisationName is passed unchanged.
        var sender = new SaffSender(
            employer.Abn ?? "",
            employer.OrganisationName,
            family,
            given,
            null,
            employer.ContactEmail ?? "",
            employer.ContactPhone ?? "");
        // The payer reuses the employer ABN and name, together with its bank details.
        var payer = new SaffPayer(
            employer.Abn ?? "",
            employer.OrganisationName,
            employer.BankBsb ?? "",
            employer.BankAccountNumber ?? "",
            employer.BankAccountName ?? "");
        var saffEmployer = new SaffEmployer(
            employer.Abn ?? "",
            null,
            employer.OrganisationName,
            null);
        return (sender, payer, saffEmployer);
    }

    /// <summary>
    /// Every fund is mapped as an APRA fund paid by DirectCredit on the run's payment date. The
    /// normalised USI is used only for the default-fund comparison, while the raw profile USI goes
    /// into the record.
    /// </summary>
    private static SaffFund MapFund(SuperEmployeeProfile profile, DateOnly paymentDate, string defaultFundUsi)
    {
        string fundUsi = SaffNormalize.Usi(profile.SuperFundUsi);
        // No ABN for an APRA fund: the fund is identified by its USI.
        return new SaffFund(
            Kind: SaffFundKind.Apra,
            Abn: null,
            Usi: profile.SuperFundUsi,
            OrganisationName: profile.SuperFundName,
            SmsfElectronicServiceAddress: null,
            PaymentMethodCode: "DirectCredit",
            PaymentDate: paymentDate,
            PaymentReferenceNumber: null,
            BpayBillerCode: null,
            PaymentAmount: null,
            SmsfBsb: null,
            SmsfAccountNumber: null,
            SmsfAccountName: null,
            // The employee's fund is flagged when it is the employer's default fund.
            IsEmployerDefaultFund: fundUsi != null && fundUsi == defaultFundUsi);
    }

    /// <summary>
    /// The TFN is passed through raw, and the address usage code is fixed to "RES".
    /// </summary>
    private static SaffEmployee MapEmployee(SuperEmployeeProfile profile, SuperLiabilityLine liability)
    {
        var saffEmployee = new SaffEmployee(
            TfnOrEmployeeId: profile.TaxFileNumber,
            NameTitle: null,
            NameSuffix: null,
            FamilyName: profile.FamilyName ?? "",
            GivenName: profile.GivenName ?? "",
            OtherGivenName: profile.OtherGivenName,
            Sex: profile.Sex,
            BirthDate: profile.BirthDate,
            AddressUsageCode: "RES",
            AddressLine1: profile.AddressLine1,
            AddressLine2: null,
            AddressLine3: null,
            AddressLine4: null,
            Suburb: profile.Suburb,
            Postcode: profile.Postcode,
            StateCode: profile.StateCode,
            CountryCode: profile.CountryCode,
            Email: profile.Email,
            PhoneLandline: profile.PhoneLandline,
            PhoneMobile: profile.PhoneMobile,
            FundMemberNumber: profile.SuperFundMemberNumber,
            PayrollEmployeeNumber: liability.PayrollId ?? liability.EmployeeId.ToString());
        return saffEmployee;
    }

    /// <summary>
    ///     Builds the canonical SAFF breakdown, netted of anything already submitted in prior runs.
    /// </summary>
    private static SaffContribution NetContribution(SuperLiabilityLine liability)
    {
        decimal superGuarantee = liability.SuperGuaranteeAmount;
        decimal salarySacrifice = liability.SalarySacrificeAmount;
        decimal employerAdditional = liability.EmployerAdditionalAmount;
        decimal other = liability.OtherContributionAmount;
        decimal alreadySubmitted = liability.PreviouslySubmittedAmount;

        // Deduct the already-submitted amount, most-significant component first (SG -> salary sacrifice -> additional -> other).
        decimal offset = Math.Min(alreadySubmitted, superGuarantee);
        superGuarantee -= offset;
        decimal remaining = alreadySubmitted - offset;

        offset = Math.Min(remaining, salarySacrifice);
        salarySacrifice -= offset;
        remaining -= offset;

        offset = Math.Min(remaining, employerAdditional);
        employerAdditional -= offset;
        remaining -= offset;

        // Any remainder after this step is dropped; a net-positive liability means submitted is
        // below the four components' sum, so nothing is left over.
        offset = Math.Min(remaining, other);
        other -= offset;

        // Components that net to exactly zero become null, which PlanLine maps back to 0 through
        // ??.
        return new SaffContribution(
            PayPeriodStartDate: liability.SourcePayPeriodStart,
            PayPeriodEndDate: liability.SourcePayPeriodEnd,
            SuperGuaranteeAmount: superGuarantee == 0m ? null : superGuarantee,
            SalarySacrificedAmount: salarySacrifice == 0m ? null : salarySacrifice,
            VoluntaryAmount: employerAdditional == 0m ? null : employerAdditional,
            OtherThirdPartyContributionsAmount: other == 0m ? null : other);
    }

    private static PaydaySuperRunStatus DetermineStatus(
        IReadOnlyList<SaffValidationIssue> employerIssues,
        IReadOnlyList<PaydaySuperRunLinePlan> lines)
    {
        bool employerErrors = employerIssues.Any(i => i.Severity == SaffValidationSeverity.Error);
        int includedCount = lines.Count(l => l.Status == PaydaySuperLineStatus.Included);

        // The run needs attention when there is any employer error or when nothing is included,
        // which covers an empty run where every liability was zero. Blocked lines alongside at
        // least one included line still allow ReadyForExport.
        if (employerErrors || includedCount == 0)
        {
            return PaydaySuperRunStatus.NeedsAttention;
        }

        return PaydaySuperRunStatus.ReadyForExport;
    }

    private static string BuildDisplayName(SuperEmployeeProfile profile)
    {
        // String concatenation treats a null part as empty, so a missing given name yields just
        // the trimmed family name. If both parts are blank, the fallback uses the employee id.
        string name = (profile.GivenName + " " + profile.FamilyName).Trim();
        return string.IsNullOrWhiteSpace(name)
            ? $"Employee {profile.EmployeeId}"
            : name;
    }

    /// <summary>
    ///     A non-blank TFN is flagged available unless it is one of the SAFF special codes.
    /// </summary>
    private static bool HasRealTfn(string? taxFileNumber)
    {
        // The special-code test only runs on non-blank input, because && short-circuits.
        return !string.IsNullOrWhiteSpace(taxFileNumber) && !SaffValidator.IsSpecialTfnCode(taxFileNumber);
    }

    private static string? HashTfn(string? taxFileNumber)
    {
        if (!HasRealTfn(taxFileNumber))
        {
            return null;
        }

        // Trimming first means surrounding whitespace does not change the hash. The result is 64
        // uppercase hex characters, the form Convert.ToHexString gives for a 32-byte SHA-256
        // digest.
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(taxFileNumber!.Trim()));
        return Convert.ToHexString(hash);
    }
}
