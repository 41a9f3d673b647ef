/*
 * Plans a payday super run from liability lines, employee profiles and employer details, then
 * writes the SAFF contribution file and reads it back. The helpers build one fixed pay period and
 * an employer whose ABN passes the check and whose default fund is STA0100AU. Profiles default to
 * a valid TFN, a member number and that same fund. A Liability's outstanding amount is guarantee
 * plus salary sacrifice minus what was already submitted, and the planner carries it through its
 * lines into the file builder. The tests cover netting, blocked lines, employer errors, the
 * default-fund exception and file-level checks.
 */
using Talredex.Super;
using Talredex.Super.Saff;
using Xunit;

namespace Program.Tests;

public class PaydaySuperRunTests
{
    /// <summary>
    /// A two-week period paid three days after it ends; the payment date is what reaches the file.
    /// </summary>
    static readonly DateOnly Start = new(2025, 7, 1), End = new(2025, 7, 14), Paid = new(2025, 7, 17);

    /// <summary>
    /// A fresh run guid on each call, for employer 7 with the monthly run type.
    /// </summary>
    static BuildPaydaySuperRunCommand Command() =>
        new(Guid.NewGuid(), 7, PaydaySuperRunType.Monthly, null, null, Start, End, Paid);

    static PaydaySuperEmployerContext Employer(string abn = "51 824 753 556") =>
        new(7, abn, "Berry Farm", "Mary Ann Smith", "pay@farm.example", "03 9000 0000",
            "062000", "12345678", "Berry Farm", "STA0100AU");

    static SuperEmployeeProfile Profile(int id, string tfn = "123 456 782", string? memberNumber = "M1", string usi = "STA0100AU") =>
        new(id, "Citizen", "Jo", null, SaffSexCode.Female, new DateOnly(1990, 1, 1), tfn,
            "1 Farm Rd", "Stanthorpe", "4380", "QLD", "au", "jo@example.com", null, "0412 345 678",
            "Fund", usi, memberNumber);

    /// <summary>
    /// Total is guarantee plus sacrifice, and outstanding is total minus previous. Liability(42,
    /// 100, 30) gives a total of 100 and 70 outstanding, while Liability(1, 10, 25) gives -15.
    /// </summary>
    static SuperLiabilityLine Liability(int id, decimal sg, decimal previous, decimal ss = 0m) =>
        new(id, "P" + id, Start, End, sg, ss, 0m, 0m, sg + ss, previous, sg + ss - previous, [id]);

    [Fact]
    public void Plan_BuildsAndWritesSaffFile()
    {
        // 42 is ready and nets 100 - 30; 43 has no profile; 44 is fully funded and is skipped.
        var plan = PaydaySuperRunPlanner.Plan(Command(), Employer(),
            [Liability(44, 50m, 50m), Liability(43, 10m, 0m), Liability(42, 100m, 30m)],
            [Profile(42)]);

        Assert.Equal(PaydaySuperRunStatus.ReadyForExport, plan.Status);
        // The input was 44, 43, 42, yet the lines come back as 42 then 43. The fully funded 44,
        // with nothing outstanding, gets no line.
        Assert.Equal(new[] { 42, 43 }, plan.Lines.Select(l => l.EmployeeId));
        var blocked = plan.Lines[1];
        Assert.Equal(PaydaySuperLineStatus.Blocked, blocked.Status);
        Assert.Equal("Employee profile was not found.", blocked.BlockMessage);
        // The line keeps the full liability of 100, while its contribution is the 70 still owed.
        Assert.Equal(100m, plan.Lines[0].TotalLiabilityAmount);
        Assert.Equal(70m, plan.Lines[0].TotalContributionAmount);

        var built = SaffArtifactBuilder.BuildContributionFile(Guid.NewGuid(), plan.RunGuid,
            artifactSequence: 1, version: "1.0", negativesSupported: false, lines: plan.Lines);
        Assert.True(built.SuccessWithValue, built.Message);
        Assert.Equal(1, built.Value.IncludedLineCount);
        Assert.Equal(70m, built.Value.IncludedTotal);

        // Read the file back: file header, two heading rows, one line.
        var rows = built.Value.Payload.Split("\r\n", StringSplitOptions.RemoveEmptyEntries)
            .Select(r => r.Split(',')).ToList();
        // Four rows: the file header, two heading rows and the single included line, each with the
        // full SAFF column count.
        Assert.Equal(4, rows.Count);
        Assert.All(rows, r => Assert.Equal(SaffLayout.ColumnCount, r.Length));
        // The header row's sixth column holds the file id built from the run guid and artifact
        // sequence 1.
        Assert.Equal(SaffArtifactBuilder.BuildFileId(plan.RunGuid, 1), rows[0][5]);
        var (names, line) = (rows[2], rows[3]);
        Assert.Equal("Family Name", names[SaffColumn.SenderContactFamilyName]);
        Assert.Equal("Smith", line[SaffColumn.SenderContactFamilyName]);
        // The contact name is split with its last word as the family name and the earlier words as
        // the given names.
        Assert.Equal("Mary Ann", line[SaffColumn.SenderContactGivenName]);
        Assert.Equal("062000", line[SaffColumn.PayerBsb]);
        // Spaces are stripped from the TFN.
        Assert.Equal("123456782", line[SaffColumn.EmployeeTfnOrId]);
        Assert.Equal("Citizen", line[SaffColumn.EmployeeFamilyName]);
        // Female is written as code 2.
        Assert.Equal("2", line[SaffColumn.EmployeeSexCode]);
        Assert.Equal("P42", line[SaffColumn.EmployeePayrollNumber]);
        Assert.Equal("2025-07-17", line[SaffColumn.PaymentDate]);
        Assert.Equal("Superannuation Guarantee Amount", names[SaffColumn.SuperGuaranteeAmount]);
        // Amounts are written with two decimals.
        Assert.Equal("70.00", line[SaffColumn.SuperGuaranteeAmount]);
    }

    [Fact]
    public void Plan_NetsPreviouslySubmittedFromGuaranteeThenSalarySacrifice()
    {
        // Previous 60 is netted against guarantee 50 and sacrifice 30. The guarantee absorbs 50
        // first and the remaining 10 comes off the sacrifice, leaving 0 and 20.
        var plan = PaydaySuperRunPlanner.Plan(Command(), Employer(), [Liability(1, 50m, 60m, ss: 30m)], [Profile(1)]);

        var line = Assert.Single(plan.Lines);
        Assert.Equal(0m, line.SuperGuaranteeAmount);
        Assert.Equal(20m, line.SalarySacrificeAmount);
        // A zero guarantee is left empty in the SAFF line rather than written as zero.
        Assert.Null(line.SaffLine!.Contribution.SuperGuaranteeAmount);
    }

    [Fact]
    public void Plan_BlocksNegativeLinesAndEmployerErrors()
    {
        // This ABN fails the weighted check, so the plan has employer errors and needs attention.
        // The line itself is negative: 10 owed minus 25 submitted.
        var plan = PaydaySuperRunPlanner.Plan(Command(), Employer(abn: "12 345 678 901"), [Liability(1, 10m, 25m)], [Profile(1)]);

        Assert.True(plan.HasEmployerErrors);
        Assert.Equal(PaydaySuperRunStatus.NeedsAttention, plan.Status);
        var line = Assert.Single(plan.Lines);
        Assert.Equal(PaydaySuperBlockReason.NegativeAmount, line.BlockReason);
        // The blocked line's -15 goes into the excluded total.
        Assert.Equal(-15m, plan.ExcludedTotal);
    }

    [Theory]
    [InlineData("STA0100AU", PaydaySuperLineStatus.Included, null)]
    [InlineData("OTH0001AU", PaydaySuperLineStatus.Blocked, PaydaySuperBlockReason.MemberNumberMissing)]
    public void Plan_MissingMemberNumberPassesOnlyForTheDefaultFund(string usi, PaydaySuperLineStatus status, PaydaySuperBlockReason? reason)
    {
        // A missing member number passes only when the profile's fund USI matches the employer's
        // default fund.
        var plan = PaydaySuperRunPlanner.Plan(Command(), Employer(), [Liability(1, 10m, 0m)], [Profile(1, memberNumber: null, usi: usi)]);

        var line = Assert.Single(plan.Lines);
        Assert.Equal(status, line.Status);
        Assert.Equal(reason, line.BlockReason);
    }

    [Fact]
    public void BuildContributionFile_FailsWithoutIncludedLinesOrOnFileErrors()
    {
        // With no profiles the only line is blocked, so the builder has nothing to export.
        var blocked = PaydaySuperRunPlanner.Plan(Command(), Employer(), [Liability(1, 10m, 0m)], []);
        var none = SaffArtifactBuilder.BuildContributionFile(Guid.NewGuid(), blocked.RunGuid, 1, "1.0", false, blocked.Lines);
        Assert.False(none.Success);
        Assert.Equal("Run has no included lines to export", none.Message);

        // Two employees with one TFN plan fine line by line but fail the file-level check.
        var plan = PaydaySuperRunPlanner.Plan(Command(), Employer(), [Liability(1, 10m, 0m), Liability(2, 10m, 0m)], [Profile(1), Profile(2)]);
        // Both profiles default to the same TFN, which each line accepts alone but the assembled
        // file rejects.
        var dup = SaffArtifactBuilder.BuildContributionFile(Guid.NewGuid(), plan.RunGuid, 1, "1.0", false, plan.Lines);
        Assert.False(dup.Success);
        Assert.StartsWith("Assembled SAFF file failed validation: TFN '123 456 782' appears on more than one line", dup.Message);
        // The same TFN written without its spaces is still the same TFN.
        var mixed = PaydaySuperRunPlanner.Plan(Command(), Employer(), [Liability(1, 10m, 0m), Liability(2, 10m, 0m)], [Profile(1), Profile(2, tfn: "123456782")]);
        // Profile 2 writes the TFN without spaces, and the duplicate is still found.
        Assert.False(SaffArtifactBuilder.BuildContributionFile(Guid.NewGuid(), mixed.RunGuid, 1, "1.0", false, mixed.Lines).Success);
    }

    [Fact]
    public void Readiness_TestOrganisationWithoutSetupUsesSandpit()
    {
        // With no setup and an organisation passed as DevFarm, the view is a test organisation on
        // Sandpit. Its one missing prerequisite is the provider setup.
        var view = ContractorPaydaySuperReadiness.Evaluate(7, null, "DevFarm");

        Assert.Equal(ContractorPaydaySuperReadinessStatus.NotSetUp, view.ReadinessStatus);
        Assert.Equal(OzediApiEnvironment.Sandpit, view.OzediEnvironment);
        Assert.True(view.IsTestOrganisation);
        Assert.False(view.HasProviderSetup);
        Assert.Equal(new[] { ContractorPaydaySuperMissingPrerequisite.ProviderSetup }, view.MissingPrerequisites);
    }
}
