using System;

namespace Talredex.Super.Saff;

/// <summary>
/// Fund details for an SGC outgoing SuperStream micro-file.
/// </summary>
public record SaffFund(
    SaffFundKind Kind,
    string Abn,
    string? Usi,
    string OrganisationName,
    string SmsfElectronicServiceAddress,
    string PaymentMethodCode,
    DateOnly? PaymentDate,
    string? PaymentReferenceNumber,
    string? BpayBillerCode,
    decimal? PaymentAmount,
    string? SmsfBsb,
    string? SmsfAccountNumber,
    string? SmsfAccountName,
    bool IsEmployerDefaultFund = false)
{
    /// <summary>Payment via direct credit (EFT).</summary>
    public const string DirectCredit = "DirectCredit";

    /// <summary>Payment via direct debit.</summary>
    public const string DirectDebit = "DirectDebit";

    /// <summary>Payment via BPAY.</summary>
    public const string Bpay = "Bpay";
}

/// <summary>
/// Employer details for an SGC outgoing SuperStream detail micro-file.
/// </summary>
public record SaffEmployer(
    string Abn,
    string LocationId,
    string OrganisationName,
    string FundGeneratedEmployerId);
