/*
 * Exercises SaffValidator directly: the weighted ABN and TFN checks, the per-line rules for a
 * self-managed fund, negative amounts against the file header's flag, and the file-level checks.
 * Line builds a complete contribution line around the fund and contribution under test, so each
 * case changes only the part it means to break.
 */
using Talredex.Super;
using Talredex.Super.Saff;
using Xunit;

namespace Program.Tests;

public class SaffValidatorTests
{
    [Theory]
    [InlineData("51 824 753 556", true)]
    [InlineData("51 824 753 557", false)]
    [InlineData("5182475355", false)]
    public void IsValidAbn_AppliesTheWeightedCheck(string abn, bool valid) => Assert.Equal(valid, SaffValidator.IsValidAbn(abn));

    [Theory]
    [InlineData("123 456 782", true)]
    [InlineData("123456789", false)]
    public void IsValidTfn_AppliesTheWeightedCheck(string tfn, bool valid) => Assert.Equal(valid, SaffValidator.IsValidTfn(tfn));

    /// <summary>
    /// Sender, payer, employer and employee all use the same ABN and TFN that the checks accept, so
    /// any error comes from the fund or the contribution.
    /// </summary>
    static SaffContributionLine Line(SaffFund fund, SaffContribution contribution) => new(
        new SaffSender("51824753556", "Farm", "Smith", "Mary", null, "a@b.example", "0390000000"),
        new SaffPayer("51824753556", "Farm", "062000", "12345678", "Farm"),
        fund,
        new SaffEmployer("51824753556", null, "Farm", null),
        new SaffEmployee("123456782", null, null, "Citizen", "Jo", null, SaffSexCode.Male, new DateOnly(1990, 1, 1),
            "RES", "1 Farm Rd", null, null, null, "Stanthorpe", "4380", "QLD", "au", "jo@example.com", null, "0412345678", "M1", "P1"),
        contribution);

    [Fact]
    public void ValidateEmployeeLine_SmsfNeedsAbnAddressAndBank()
    {
        // An SMSF paid by direct credit with no ABN, no ESA and no bank details.
        var fund = new SaffFund(SaffFundKind.Smsf, null, null, "My SMSF", null, SaffFund.DirectCredit, null, null, null, null, null, null, null);
        var issues = SaffValidator.ValidateEmployeeLine(Line(fund, new SaffContribution(new DateOnly(2025, 7, 1), new DateOnly(2025, 7, 14), 10m)));

        // Exactly three errors, in this order: ABN, ESA, bank.
        Assert.Equal(
            new PaydaySuperBlockReason?[] { PaydaySuperBlockReason.SmsfAbnMissing, PaydaySuperBlockReason.SmsfEsaMissing, PaydaySuperBlockReason.SmsfBankMissing },
            issues.Where(i => i.Severity == SaffValidationSeverity.Error).Select(i => i.BlockReason));
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void Validate_NegativeAmountBlocksUnlessTheHeaderAllowsIt(bool negativesSupported, bool blocked)
    {
        var fund = new SaffFund(SaffFundKind.Apra, null, "STA0100AU", "Fund", null, SaffFund.DirectCredit, null, null, null, null, null, null, null);
        // Guarantee 50 with salary sacrifice -10, the only negative amount.
        var contribution = new SaffContribution(new DateOnly(2025, 7, 1), new DateOnly(2025, 7, 14), 50m, SalarySacrificedAmount: -10m);
        var file = new SaffContributionFile(new SaffFileHeader("1.0", negativesSupported, "abc-01"), [Line(fund, contribution)]);

        var result = SaffValidator.Validate(file);

        // Without negatives allowed in the header the line is blocked and the file cannot export;
        // with them allowed it exports.
        Assert.Equal(blocked, result.LineResults.Single().IsBlocked);
        Assert.Equal(!blocked, result.CanExport);
    }

    [Fact]
    public void Validate_EmptyFileWithBadIdCannotExport()
    {
        var result = SaffValidator.Validate(new SaffContributionFile(new SaffFileHeader("1.0", false, "bad id!"), []));

        Assert.False(result.CanExport);
        // An empty line list together with an id holding a space and '!' gives exactly two file
        // errors.
        Assert.Equal(2, result.FileIssues.Count(i => i.Severity == SaffValidationSeverity.Error));
    }
}
