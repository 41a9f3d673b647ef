/*
 * Immutable authentication result record; only ExpiresAt is declared nullable.
 */
namespace Talredex.Super;

public record OzediAuthenticationResult(
    OzediApiEnvironment Environment,
    string TokenType,
    DateTimeOffset AuthenticatedAt,
    DateTimeOffset? ExpiresAt);
