/*
 * Declares two immutable records: a claim as a type/value pair, and a user summary.
 */
using System.Collections.Concurrent;
using System.Security.Claims;
namespace Talredex.Security;
public record UserClaim(string Type, string Value);
public record UserSumm(string Id, string Username, string Email);
