/*
 * Immutable positional records carry the client registration input, the returned client details
 * and the payment setup state; the two result records keep the raw response text beside their
 * parsed fields.
 */
namespace Talredex.Super;

public record OzediClientRegistrationRequest(
    string AccountNumber,
    string Name,
    string Email,
    string Abn,
    string ContactType);

public record OzediClientInfo(
    OzediApiEnvironment Environment,
    string ClientId,
    string AccountNumber,
    string Name,
    string Email,
    string Abn,
    bool IsActive,
    string RawResponse);

/// <summary>
/// Payment setup and refund setup each have their own status for one client and account.
/// </summary>
public record OzediPaymentConfiguration(
    OzediApiEnvironment Environment,
    string ClientId,
    string AccountNumber,
    OzediPaymentMethod PaymentMethod,
    ProviderPaymentSetupStatus PaymentSetupStatus,
    ProviderPaymentSetupStatus RefundSetupStatus,
    string RawResponse);
