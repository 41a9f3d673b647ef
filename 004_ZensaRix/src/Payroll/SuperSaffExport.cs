using Talredex;
using Talredex.Super;
using Talredex.Super.Saff;
using Yummy.Contractors;
using Yummy.Payroll;

namespace ZensaRix.Payroll;

/// <summary>
/// Presentation-side glue for exporting super records as an ATO SAFF v1.0 CSV.
/// It maps the UI's <see cref="EmployeeSuperRecord"/> rows and a <see cref="Contractor"/>
/// (employer) onto the <c>Talredex.Super</c> domain, runs the run planner + SAFF artifact
/// builder (their fail-closed SAFF gates), and hands back the rendered CSV.
/// </summary>
public static class SuperSaffExport
{
    /// <summary>
    /// Build the SAFF CSV for the given super records under one employer.
    /// </summary>
    /// <param name="records">Employee super rows.</param>
    /// <param name="contractor">The selected employer (FMS "contractor").</param>
    /// <param name="from">Period the export covers.</param>
    /// <param name="to">Period the export covers.</param>
    /// <param name="defaultFundUsi">Operator-chosen default super-fund USI (one
    /// per-file fund identifier). Normalised here before it reaches the plan.</param>
    public static Result<SaffExportOutcome> Build(
        IReadOnlyList<EmployeeSuperRecord> records,
        Contractor? contractor,
        DateTime from, DateTime to,
        string? defaultFundUsi = null)
    {
        // An empty record list fails before the employer is checked, so that message takes
        // precedence.
        if (records.Count == 0)
            return Result.Fail<SaffExportOutcome>("There are no super records to export.");
        if (contractor is null)
            return Result.Fail<SaffExportOutcome>("Select a contractor / employer first.");

        // BankBSB is a decimal, so "000000" restores leading zeros lost in storage; for example
        // 62001 becomes "062001". Contact name and phone fall back to the second field only when
        // the first is null or whitespace.
        var context = new PaydaySuperEmployerContext(
            ContractorId: contractor.Id,
            Abn: contractor.ABN?.ToString(),
            OrganisationName: contractor.GetOfficialName(),
            ContactName: NullIfBlank(contractor.ContactName) ?? NullIfBlank(contractor.AuthPerson),
            ContactEmail: contractor.BusinessEmail,
            ContactPhone: NullIfBlank(contractor.ContactPhone) ?? NullIfBlank(contractor.BusinessPhone),
            // Contractor.BankBSB is a decimal? in Core (Decimal columns).
            BankBsb: contractor.BankBSB.HasValue ? contractor.BankBSB.Value.ToString("000000") : null,
            BankAccountNumber: contractor.BankAccountNumber,
            BankAccountName: contractor.BankAccountName,
            DefaultFundUsi: Talredex.Super.Saff.SaffNormalize.Usi(defaultFundUsi));

        // Each record's SuperAmount is used as super guarantee, total liability and net
        // contribution alike. All other amounts and the previously submitted amount are zero, and
        // no payslip ids are passed.
        var liabilities = records
            .Select(r => new SuperLiabilityLine(
                EmployeeId: r.EmployeeId,
                PayrollId: r.EmployeeId.ToString(),
                SourcePayPeriodStart: DateOnly.FromDateTime(r.PeriodStartDate),
                SourcePayPeriodEnd: DateOnly.FromDateTime(r.PeriodEndDate),
                SuperGuaranteeAmount: r.SuperAmount, SalarySacrificeAmount: 0m,
                EmployerAdditionalAmount: 0m, OtherContributionAmount: 0m,
                TotalLiabilityAmount: r.SuperAmount, PreviouslySubmittedAmount: 0m,
                NetContributionAmount: r.SuperAmount,
                SourcePayslipIds: Array.Empty<int>()))
            .ToList();

        var profiles = records.Select(ToProfile).ToList();

        // The export period maps from to LiabilityStartDate and to to LiabilityEndDate, and the
        // payment date is today. Every call gets a fresh MessageGuid, so two builds of the same
        // records never share a run.
        var plan = PaydaySuperRunPlanner.Plan(
            new BuildPaydaySuperRunCommand(
                MessageGuid: Guid.NewGuid(), ContractorId: contractor.Id,
                RunType: PaydaySuperRunType.Monthly,
                AnchorPayPeriodStart: null, AnchorPayPeriodEnd: null,
                LiabilityStartDate: DateOnly.FromDateTime(from), LiabilityEndDate: DateOnly.FromDateTime(to),
                PaymentDate: DateOnly.FromDateTime(DateTime.Today)),
            context, liabilities, profiles);

        // Issues are collected before the error check so that warning-only issues still reach the
        // caller in EmployerIssueMessages on success.
        var employerIssues = plan.EmployerIssues.Select(i => i.Message).ToList();
        if (plan.HasEmployerErrors)
            return Result.Fail<SaffExportOutcome>("Employer details are not SAFF-ready: " +
                string.Join("; ", employerIssues));

        // Each non-included line becomes one message, falling back from BlockMessage to
        // BlockReason to "excluded". The display name is the profile's given and family name, so
        // a line reads like "Jo Smith (42): excluded".
        var exclusions = plan.Lines
            .Where(l => l.Status != PaydaySuperLineStatus.Included)
            .Select(l => $"{l.EmployeeDisplayName} ({l.EmployeeId}): {l.BlockMessage ?? l.BlockReason?.ToString() ?? "excluded"}")
            .ToList();

        // Every file is built as sequence 1, on version "1.0", with negatives unsupported.
        var artifact = SaffArtifactBuilder.BuildContributionFile(
            Guid.NewGuid(), plan.RunGuid, artifactSequence: 1,
            version: "1.0", negativesSupported: false, lines: plan.Lines);
        if (!artifact.SuccessWithValue)
            return Result.Fail<SaffExportOutcome>(artifact.Message);

        return Result.Succeed(new SaffExportOutcome(
            FileName: artifact.Value.FileName, Payload: artifact.Value.Payload,
            IncludedCount: artifact.Value.IncludedLineCount,
            IncludedTotal: artifact.Value.IncludedTotal,
            ExclusionMessages: exclusions, EmployerIssueMessages: employerIssues), "ok");
    }

    /// <summary>
    /// FamilyName carries the last name only. Middle name and mobile are always null. A default
    /// DateOfBirth is treated as unknown, and country is lower-cased.
    /// </summary>
    private static SuperEmployeeProfile ToProfile(EmployeeSuperRecord r) => new(
        EmployeeId: r.EmployeeId,
        FamilyName: NullIfBlank(r.LastName),
        GivenName: NullIfBlank(r.FirstName),
        OtherGivenName: null,
        Sex: ParseSex(r.Gender),
        BirthDate: r.DateOfBirth == default ? null : DateOnly.FromDateTime(r.DateOfBirth),
        TaxFileNumber: NormaliseTfn(r.TaxFileNumber),
        AddressLine1: NullIfBlank(r.AddrHomeStreet),
        Suburb: NullIfBlank(r.AddrHomeSuburb),
        Postcode: NullIfBlank(r.AddrHomePostcode),
        StateCode: NullIfBlank(r.AddrHomeState),
        CountryCode: NullIfBlank(r.AddrHomeCountry)?.ToLowerInvariant(),
        Email: NullIfBlank(r.Email),
        PhoneMobile: null,
        PhoneLandline: NullIfBlank(r.Phone),
        SuperFundName: NullIfBlank(r.SuperFundName),
        SuperFundUsi: Talredex.Super.Saff.SaffNormalize.Usi(r.FundIdentifier),
        SuperFundMemberNumber: NullIfBlank(r.SuperFundMemberNumber));

    /// <summary>
    /// Non-blank values are returned trimmed, so every mapped text field carries no outer
    /// whitespace.
    /// </summary>
    private static string? NullIfBlank(string? value)
        => string.IsNullOrWhiteSpace(value) ? null : value.Trim();

    /// <summary>
    /// Matching is trimmed and case-insensitive. Blank gives null, and any other unrecognised text,
    /// such as "x", maps to the unspecified code rather than failing.
    /// </summary>
    private static SaffSexCode? ParseSex(string? gender) => NullIfBlank(gender)?.ToLowerInvariant() switch
    {
        "m" or "male" => SaffSexCode.Male,
        "f" or "female" => SaffSexCode.Female,
        null => null,
        _ => SaffSexCode.UnspecifiedInconsistentOrNotRecorded,
    };

    private static string? NormaliseTfn(string? tfn)
    {
        var clean = NullIfBlank(tfn);
        if (clean is null)
            return null;
        // Preserve the ATO no-TFN notification as digits while keeping the
        // shared SAFF allow-list validation intact.
        return string.Equals(clean, "notfn", StringComparison.OrdinalIgnoreCase) ? "000000000" : clean;
    }

    /// <summary>Outcome of an Export.</summary>
    public sealed record SaffExportOutcome(
        string FileName,
        string Payload,
        int IncludedCount,
        decimal IncludedTotal,
        IReadOnlyList<string> ExclusionMessages,
        IReadOnlyList<string> EmployerIssueMessages);
}
